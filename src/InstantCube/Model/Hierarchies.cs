/*
 * Builds a list of hierarchies from the hierarchy child elements of a node, and finds the one
 * parent-child hierarchy among them; a null node gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace JaldeDor.InstantCube.Model
{
    public class Hierarchies : List<Hierarchy>
    {
        public Hierarchies(XElement srcNode)
        {
            if (srcNode == null)
                return;

            foreach (var node in srcNode.Elements("hierarchy"))
            {
                var hierarchy = new Hierarchy(node);
                base.Add(hierarchy);
            }
        }

        /// <summary>
        /// Returns null when no hierarchy is parent-child; Single throws InvalidOperationException
        /// when two or more are.
        /// </summary>
        public Hierarchy GetParentChildHierarchy()
        {
            return this.Where(h => h.IsParentChildHierarchy)
                .DefaultIfEmpty(null)
                .Single();
        }
    }
}
