/*
 * Turns each measure child element of a non-null node into a CubeMeasure, keeping document order.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public class CubeMeasures : List<CubeMeasure>
    {
        public CubeMeasures(XElement srcNode)
        {
            foreach (XElement element in srcNode.Elements("measure"))
                base.Add(new CubeMeasure(element));
        }
    }
}
