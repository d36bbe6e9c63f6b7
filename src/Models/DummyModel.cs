/*
 * Simple data holder with an integer id, a name and a decimal price.
 */
namespace MelraDex.RapidApi.Models
{
    public class DummyModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
    }
}
