/*
 * Parses an XML string and returns its root element; malformed text makes XDocument.Parse throw.
 */
using System.Xml.Linq;

namespace JaldeDor.InstantCube
{
    public class Parser
    {
        public Parser()
        {
        }       

        public XElement Parse(string doc)
        {
            XDocument xd = XDocument.Parse(doc);
            return xd.Root;
        }
    }
}
