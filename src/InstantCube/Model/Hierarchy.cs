/*
 * Reads one hierarchy of a dimension: its description, and either its levels, each a level element
 * naming an attribute's ID from the top down, or, for a parent-child hierarchy, the parentKey
 * column that holds the surrogate key of each row's parent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public class Hierarchy
    {
        private string parentKey;

        public string Description { get; set; }
        public List<string> Attributes { get; set; }

        public bool IsParentChildHierarchy
        {
            get { return parentKey != null; }
        }

        public Hierarchy(XElement srcNode)
        {
            Description = srcNode.Attribute("description").Value;
            parentKey = srcNode.Attribute("parentKey").SafeValue();
            Attributes = srcNode.Elements("level").Select(node => node.Value).ToList();
        }

        public string GetParentKey()
        {
            return parentKey;
        }
    }
}
