/*
 * Builds the project's configuration and dimension collections from XML. Dimensions maps each
 * dimension's ID to a Dimension or TimeDimension. Connections, DefaultTypes and Namings copy
 * required child elements into public fields, which other model classes read when naming and
 * typing columns and when connecting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

    /// <summary>
    /// A regular dimension: a table named by the DimPrefix and its ID whose primary key is a
    /// surrogate key numbered by the database, followed by its attributes' key, name and value
    /// columns and, for a parent-child hierarchy, the parent key column. Each values row fills the
    /// columns of InsertFieldNames in order.
    /// </summary>
    public class Dimension
    {
        protected Project project;
        public string ID { get; set; }
        public string DefaultMember { get; set; }
        public Dictionary<string, Attribute> Attributes { get; set; }
        public Hierarchies Hierarchies { get; set; }
        public Values Values { get; set; }

        public Dimension(XElement srcNode, Project project)
        {
            try
            {
                this.project = project;
                ID = srcNode.Attribute("id").Value;
                DefaultMember = srcNode.Attribute("defaultMember").SafeValue();

                Attributes = new Dictionary<string, Attribute>();
                foreach (Attribute attribute in ReadAttributes(srcNode))
                    Attributes.Add(attribute.ID, attribute);

                Hierarchies = new Hierarchies(srcNode.Element("hierarchies"));
                Values = new Values(srcNode.Element("values"));
            }
            catch (ModelErrorException ex)
            {
                throw new ModelErrorException(this, ex);
            }
            catch (Exception ex)
            {
                throw new ModelErrorException(this, ex.Message);
            }
        }

        protected virtual IEnumerable<Attribute> ReadAttributes(XElement srcNode)
        {
            return srcNode.Element("attributes").Elements("attribute").Select(node => new Attribute(node, project));
        }

        public virtual IEnumerable<string> InsertFieldNames
        {
            // Every column but the surrogate key, which the database numbers.
            get { return GetFields().Skip(1).Select(fieldInfo => fieldInfo.ID); }
        }

        public string GetTableName()
        {
            return project.Namings.DimPrefix + ID;
        }

        public virtual string GetPrimaryKey()
        {
            return ID + project.Namings.SurrogateKeySuffix;
        }

        public virtual string GetKeyAttribute()
        {
            return GetPrimaryKey();
        }

        public Attribute GetNaturalKeyAttribute()
        {
            Attribute attribute;
            Attributes.TryGetValue(ID, out attribute);
            return attribute;
        }

        public virtual IEnumerable<FieldInfo> GetFields()
        {
            var fields = new List<FieldInfo>();
            fields.Add(new FieldInfo(GetPrimaryKey(), project.DefaultTypes.SurrogateKey, "IDENTITY(1,1) NOT NULL"));
            fields.AddRange(GetAttributeFields());

            Hierarchy parentChild = Hierarchies.GetParentChildHierarchy();
            if (parentChild != null)
                fields.Add(new FieldInfo(parentChild.GetParentKey(), project.DefaultTypes.SurrogateKey, "NULL"));

            return fields;
        }

        protected IEnumerable<FieldInfo> GetAttributeFields()
        {
            return Attributes.Values
                .SelectMany(attribute => new[] { attribute.Key, attribute.Name, attribute.Value })
                .Where(part => part != null)
                .Select(part => new FieldInfo(part.FieldName, part.FieldType, null));
        }

        public override string ToString()
        {
            if (ID != null)
                return string.Format("{0}({1})", GetType().Name, ID);
            else
                return GetType().Name;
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
