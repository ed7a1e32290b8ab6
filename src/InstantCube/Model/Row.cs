/*
 * Holds one row of string values, taken in order from the text of each child element, or copied
 * from a sequence.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

namespace JaldeDor.InstantCube.Model
{
    public class Row : List<string>
    {
        public Row(XElement srcNode)
        {
            AddRange(srcNode.Elements().Select(e => e.Value));
        }

        public Row(IEnumerable<string> lst)
        {
            AddRange(lst);
        }
    }
}
