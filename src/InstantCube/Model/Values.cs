/*
 * Collects rows from an XML element's row children; any failure is rethrown as a
 * ModelErrorException given this list, whose ToString reports its row count.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

namespace JaldeDor.InstantCube.Model
{
    public class Values : List<Row>
    {
        public Values(XElement srcNode)
        {
            try
            {
                // A null element gives an empty list rather than an error.
                if (srcNode == null)
                    return;
                AddRange(srcNode.Elements("row").Select(node => new Row(node)));
            }
            catch (ModelErrorException ex) { throw new ModelErrorException(this, ex); }
            catch (Exception ex) { throw new ModelErrorException(this, ex.Message); }
        }

        public override string ToString()
        {
            return String.Format("Values({0} rows)", Count);
        }
    }
}
