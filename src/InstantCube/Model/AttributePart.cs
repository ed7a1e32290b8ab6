/*
 * Describes one column of a dimension attribute (a key, name or value part) with its SQL type and
 * column name. Both constructors end in Init. Init takes the type from the XML, or else the
 * project's default for that part. It builds the name from the attribute name plus the project's
 * suffix for the part. Errors while parsing the XML are rethrown as ModelErrorException.
 */
using System;
using System.Xml.Linq;
using System.Data.OleDb;

namespace JaldeDor.InstantCube.Model
{
    public class AttributePart
    {
        public enum AttributePartType
        {
            Key, Name, Value
        }

        public AttributePartType PartType { get; set; }
        public string FieldName { get; set; }
        public string FieldType { get; set; }

        public AttributePart(AttributePartType partType, string type, string attributeName, Project project)
        {
            Init(partType, type, attributeName, project);
        }

        public AttributePart(XElement srcNode, string attributeName, Project project)
        {
            // With no node, every property keeps its default: PartType is Key, and FieldName and
            // FieldType are null.
            if (srcNode == null)
                return;

            try
            {
                // parse parttype
                AttributePartType partType;
                // The element's own name gives the part, matched case-insensitively, so key, Name
                // and VALUE all parse.
                if (!Enum.TryParse<AttributePartType>(srcNode.Name.ToString(), true, out partType))
                {
                    throw new ModelErrorException(this, "AttributePart: Invalid part type");
                }

                var type = srcNode.Attribute("type").SafeValue();

                Init(partType, type, attributeName, project);
            }
            catch (ModelErrorException e)
            {
                // Model errors are rewrapped with this part as context; any other failure, such as
                // a null project, keeps only its message.
                throw new ModelErrorException(this, e);
            }
            catch (Exception e)
            {
                throw new ModelErrorException(this, e.Message);
            }
        }

        public void Init(AttributePartType partType, string type, string attributeName, Project project)
        {
            PartType = partType;

            // Example: attribute Country with no type attribute and a KeySuffix of Key gets its
            // FieldType from DefaultTypes.Key and the FieldName CountryKey.
            FieldType = !string.IsNullOrEmpty(type) ? type : GetDefaultType(project, partType);
            FieldName = attributeName + GetSuffix(project, partType);
        }

        string GetDefaultType(Project project, AttributePartType partId)
        {
            switch (partId)
            {
                case AttributePartType.Key:
                    return project.DefaultTypes.Key;

                case AttributePartType.Name:
                    return project.DefaultTypes.Name;

                case AttributePartType.Value:
                    return project.DefaultTypes.Value;

                // Reached only for a value outside the three named members, such as an integer
                // cast to the enum.
                default:
                    throw new Exception();
            }
        }

        string GetSuffix(Project project, AttributePartType partId)
        {
            switch (partId)
            {
                case AttributePartType.Key:
                    return project.Namings.KeySuffix;

                case AttributePartType.Name:
                    return project.Namings.NameSuffix;

                case AttributePartType.Value:
                    return project.Namings.ValueSuffix;

                default:
                    throw new Exception();
            }
        }

        private string Normalize(string str)
        {
            // Capitalizes the first character and lowercases the rest, so nAME becomes Name; an
            // empty string makes Substring throw.
            return str.Substring(0, 1).ToUpper() + str.Substring(1).ToLower();
        }

        public override string ToString()
        {
            return string.Format("AttributePart({0})", PartType);
        }
    }
}
