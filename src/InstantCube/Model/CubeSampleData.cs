/*
 * Reads the sample-data settings of a measure group: how many fact rows to generate, and the value
 * range of each measure keyed by measure ID, which the SQL emitter looks up for each measure.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using JaldeDor.InstantCube.Model;

namespace JaldeDor.InstantCube.Model
{
    public class CubeSampleData
    {
        public int Quantity { get; set; }
        public Dictionary<string, CubeSampleDataMeasure> Measures { get; set; }

        public CubeSampleData(XElement srcNode)
        {
            this.Quantity = int.Parse(srcNode.Attribute("quantity").Value);
            this.Measures = new Dictionary<string, CubeSampleDataMeasure>();

            foreach (XElement element in srcNode.Elements("measure"))
            {
                var dm = new CubeSampleDataMeasure(element);
                // A repeated measure ID makes Dictionary.Add throw ArgumentException.
                this.Measures.Add(dm.ID, dm);
            }
        }
    }
}
