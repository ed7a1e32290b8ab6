/*
 * Reads one attribute of a dimension. Every child element is one of its parts (key, name or value),
 * each a column of the dimension's table; a part that isn't given stays null. The attributes it
 * relates to are comma-separated IDs in relatedRigidAttributes and relatedFlexibleAttributes, and
 * visible defaults to true. A time dimension builds its attributes from its parts, with a key only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public class Attribute
    {
        public string ID { get; set; }
        public AttributePart Key { get; set; }
        public AttributePart Name { get; set; }
        public AttributePart Value { get; set; }
        public bool Visible { get; set; }
        public List<string> RelatedRigidAttributes { get; set; }
        public List<string> RelatedFlexibleAttributes { get; set; }

        public Attribute(XElement srcNode, Project project)
        {
            try
            {
                ID = srcNode.Attribute("id").Value;
                Visible = bool.Parse(srcNode.Attribute("visible").SafeValue() ?? "true");
                RelatedRigidAttributes = ReadIDs(srcNode.Attribute("relatedRigidAttributes"));
                RelatedFlexibleAttributes = ReadIDs(srcNode.Attribute("relatedFlexibleAttributes"));

                foreach (XElement partNode in srcNode.Elements())
                {
                    var part = new AttributePart(partNode, ID, project);
                    if (part.PartType == AttributePart.AttributePartType.Key)
                        Key = part;
                    else if (part.PartType == AttributePart.AttributePartType.Name)
                        Name = part;
                    else
                        Value = part;
                }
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

        public Attribute(string id, AttributePart key)
        {
            ID = id;
            Key = key;
            Visible = true;
            RelatedRigidAttributes = new List<string>();
            RelatedFlexibleAttributes = new List<string>();
        }

        private static List<string> ReadIDs(XAttribute attribute)
        {
            return (attribute.SafeValue() ?? "").Split(',').Select(id => id.Trim()).Where(id => id.Length > 0).ToList();
        }

        public override string ToString()
        {
            if (ID != null)
                return string.Format("Attribute({0})", ID);
            else
                return "Attribute";
        }
    }
}
