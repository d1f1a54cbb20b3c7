/*
 * Pairs a product with its ordered quantity, which preview rows change.
 */
namespace NorleRa.Objects
{
    public class ProductOrder
    {
        public Product Product { get; set; }
        public int Quantity { get; set; }
    }
}
