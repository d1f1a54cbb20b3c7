/*
 * A product known only by its name, shown in order rows.
 */
namespace NorleRa.Objects
{
    public class Product
    {
        public string Name { get; set; }
    }
}
