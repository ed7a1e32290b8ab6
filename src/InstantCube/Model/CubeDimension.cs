/*
 * Reads one cube dimension of a measure group: the ID of the project dimension it uses, an
 * optional alias that names its fact column and its face in the cube, and how the measure group
 * reaches it (refType, Regular when absent), with the bridge that a many-to-many or an indirect
 * reference goes through.
 */
using System;
using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public class CubeDimension
    {
        public enum DimensionRefType
        {
            Regular, ManyToMany, Indirect, Degenerate
        }

        public string ID { get; set; }
        public string Alias { get; set; }
        public DimensionRefType RefType { get; set; }
        public string BridgeMeasureGroup { get; set; }
        public string BridgeDimension { get; set; }

        public CubeDimension(XElement srcNode)
        {
            ID = srcNode.Attribute("id").Value;
            Alias = srcNode.Attribute("alias").SafeValue();
            RefType = (DimensionRefType)Enum.Parse(typeof(DimensionRefType), srcNode.Attribute("refType").SafeValue() ?? "Regular", true);
            BridgeMeasureGroup = srcNode.Attribute("bridgeMeasureGroup").SafeValue();
            BridgeDimension = srcNode.Attribute("bridgeDimension").SafeValue();
        }
    }
}
