/*
 * A time dimension: its attributes come from its parts, in order (such as Year, Month, Day), each a
 * key column named and typed like an attribute's key part. It has no surrogate key: its key
 * attribute and primary key are those of its last part, and each values row fills every column.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public class TimeDimension : Dimension
    {
        private string keyAttribute;

        public TimeDimension(XElement srcNode, Project project)
            : base(srcNode, project)
        {
        }

        protected override IEnumerable<Attribute> ReadAttributes(XElement srcNode)
        {
            var parts = new TimeDimensionParts(srcNode.Element("parts"));
            keyAttribute = parts.Last().ID;
            return parts.Select(part => new Attribute(part.ID,
                new AttributePart(AttributePart.AttributePartType.Key, part.Type, part.ID, project)));
        }

        public override IEnumerable<string> InsertFieldNames
        {
            get { return GetFields().Select(fieldInfo => fieldInfo.ID); }
        }

        public override string GetPrimaryKey()
        {
            return Attributes[keyAttribute].Key.FieldName;
        }

        public override string GetKeyAttribute()
        {
            return keyAttribute;
        }

        public override IEnumerable<FieldInfo> GetFields()
        {
            return GetAttributeFields();
        }
    }

    /// <summary>
    /// One part of a time dimension: the element's name is its ID, and its optional type attribute
    /// the SQL type of its key column.
    /// </summary>
    public class TimeDimensionPart
    {
        public string ID { get; set; }
        public string Type { get; set; }

        public TimeDimensionPart(XElement srcNode)
        {
            ID = srcNode.Name.LocalName;
            Type = srcNode.Attribute("type").SafeValue();
        }
    }
}
