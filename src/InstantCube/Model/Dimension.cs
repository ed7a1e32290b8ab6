/*
 * Builds the project's configuration and dimension collections from XML. Dimensions maps each
 * dimension's ID to a Dimension or TimeDimension. Connections, DefaultTypes and Namings copy
 * required child elements into public fields, which other model classes read when naming and
 * typing columns and when connecting.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public class Dimensions : Dictionary<string, Dimension>
    {
        public Dimensions(XElement srcNode, Project project)
        {
            // Every child element becomes a dimension: a timedimension element, in any letter
            // case, yields a TimeDimension, and any other element name yields a plain Dimension.
            foreach (var node in srcNode.Elements())
            {
                Dimension dimension;
                if (string.Compare(node.Name.ToString(), "timedimension", true) == 0)
                    dimension = new TimeDimension(node, project);
                else
                    dimension = new Dimension(node, project);

                // A repeated dimension ID throws ArgumentException.
                base.Add(dimension.ID, dimension);
            }
        }
    }

    public class Connections
    {
        public string OLEDBConnection;
        public string SSASConnection;

        public Connections(XElement srcNode)
        {
            // Each element here is required: a missing one makes Element return null, and .Value
            // then throws NullReferenceException.
            OLEDBConnection = srcNode.Element("oledbConnection").Value;
            SSASConnection = srcNode.Element("ssasConnection").Value;
        }
    }

    public class DefaultTypes
    {
        public string SurrogateKey;
        public string Key;
        public string Name;
        public string Value;

        public DefaultTypes(XElement srcNode)
        {
            SurrogateKey = srcNode.Element("surrogateKeyType").Value;
            Key = srcNode.Element("defaultKeyType").Value;
            Name = srcNode.Element("defaultNameType").Value;
            Value = srcNode.Element("defaultValueType").Value;
            
        }
    }

    public class TimeDimensionParts : List<TimeDimensionPart>
    {
        public TimeDimensionParts(XElement srcNode)
        {
            // Each child element, whatever its name, becomes a TimeDimensionPart in document
            // order.
            foreach (var node in srcNode.Elements())
                base.Add(new TimeDimensionPart(node));
        }
    }

    public class Namings
    {
        public string SqlDbName;
        public string SsasDbName;
        public string FactPrefix;
        public string DimPrefix;
        public string SurrogateKeySuffix;
        public string KeySuffix;
        public string NameSuffix;
        public string ValueSuffix;
        public string ParentSuffix;

        public Namings(XElement srcNode)
        {
            SqlDbName = srcNode.Element("sqlDbName").Value;
            SsasDbName = srcNode.Element("ssasDbName").Value;
            FactPrefix = srcNode.Element("factPrefix").Value;
            DimPrefix = srcNode.Element("dimPrefix").Value;
            SurrogateKeySuffix = srcNode.Element("surrogateKeySuffix").Value;
            // These suffixes are appended to attribute names to form column names, so a Country
            // attribute with keySuffix Key gets the column CountryKey.
            KeySuffix = srcNode.Element("keySuffix").Value;
            NameSuffix = srcNode.Element("nameSuffix").Value;
            ValueSuffix = srcNode.Element("valueSuffix").Value;
            ParentSuffix = srcNode.Element("parentSuffix").Value;
        }
    }
}
