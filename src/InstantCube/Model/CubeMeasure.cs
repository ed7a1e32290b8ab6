/*
 * Reads one measure element into four string properties, copying each attribute verbatim with no
 * conversion or validation, so the values are checked only by whatever later uses them.
 */
using System;
using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public class CubeMeasure
    {
        private string _ID;
        private string _Type;
        private string _AggregationFunction;
        private string _FormatString;

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
        public string AggregationFunction
        {
            get { return _AggregationFunction; }
            set { _AggregationFunction = value; }
        }
        public string FormatString
        {
            get { return _FormatString; }
            set { _FormatString = value; }
        }

        /// <summary>
        /// All four attributes are required: Attribute returns null for a missing one, so reading
        /// Value throws NullReferenceException and no measure is created.
        /// </summary>
        public CubeMeasure(XElement srcNode)
        {
            ID = srcNode.Attribute("id").Value;
            Type = srcNode.Attribute("type").Value;
            AggregationFunction = srcNode.Attribute("aggregationFunction").Value;
            FormatString = srcNode.Attribute("formatString").Value;
        }
    }
}
