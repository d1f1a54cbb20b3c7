/*
 * A request line; a table's Total sums its lines' Value.
 */
namespace NorleRa.Objects
{
    public class RequestLine
    {
        public double Value { get; set; }
    }
}
