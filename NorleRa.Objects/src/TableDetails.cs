/*
 * Sums the Value of every entry in Lines into Total, returning -1 when Lines is null and 0 when it
 * is empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace NorleRa.Objects
{
    public class TableDetails
    {
        public List<RequestLine> Lines { get; set; }

        public double Total
        {
            get
            {
                if (Lines == null) return -1;
                return Lines.Select(line => line.Value).Sum();
            }
        }
    }
}
