/*
 * Thin wrapper that obtains the core ProductService from ServiceFactory at construction and
 * returns its product for a given id without any mapping.
 */
using MelraDex.Core.Data.Entities;
using MelraDex.Core.Services;

namespace MelraDex.RapidApi.RapidServices
{
    public class RapidApiProductService
    {
         private readonly ProductService _productService;

         public RapidApiProductService()
        {
            _productService = ServiceFactory.CreateService<ProductService>();
        }
        
        public Product GetProductById(int id)
        {
            return _productService.GetProduct(id);
        }
    }
}
