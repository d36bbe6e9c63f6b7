using Dapper;
using MelraDex.Core.Data.Entities;

namespace MelraDex.Core.Services
{
    /// <summary>
    /// Reads vendors.
    /// </summary>
    public interface IProductService
    {
        Vendor GetVendor(int id);
    }

    /// <summary>
    /// Reads products and vendors.
    /// </summary>
    public class ProductService : IProductService
    {
        /// <summary>
        /// The vendor with this id, or null.
        /// </summary>
        public Vendor GetVendor(int id)
        {
            using (var connection = Database.Open())
            {
                return connection.QueryFirstOrDefault<Vendor>("SELECT * FROM vendors WHERE id = @id", new { id });
            }
        }

        /// <summary>
        /// The product with this id, or null.
        /// </summary>
        public Product GetProduct(int id)
        {
            using (var connection = Database.Open())
            {
                return connection.QueryFirstOrDefault<Product>("SELECT * FROM products WHERE id = @id", new { id });
            }
        }
    }
}
