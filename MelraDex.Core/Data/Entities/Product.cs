namespace MelraDex.Core.Data.Entities
{
    /// <summary>
    /// A product.
    /// </summary>
    public class Product
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A vendor.
    /// </summary>
    public class Vendor
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
