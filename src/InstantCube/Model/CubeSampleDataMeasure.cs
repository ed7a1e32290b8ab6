/*
 * Reads the range of sample values of one measure; the bounds are read in the invariant culture.
 */
using System.Globalization;
using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public class CubeSampleDataMeasure
    {
        public string ID { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }

        public CubeSampleDataMeasure(XElement srcNode)
        {
            ID = srcNode.Attribute("id").Value;
            MinValue = double.Parse(srcNode.Attribute("minValue").Value, CultureInfo.InvariantCulture);
            MaxValue = double.Parse(srcNode.Attribute("maxValue").Value, CultureInfo.InvariantCulture);
        }
    }
}
