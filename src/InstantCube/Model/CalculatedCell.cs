/*
 * Reads one calculated-cell element: the id is the MDX scope of the cells, expr the value they
 * take, and formatString their format, all copied as raw strings.
 */
using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public class CalculatedCell
    {
        public string ID { get; set; }
        public string Expr { get; set; }
        public string FormatString { get; set; }

        public CalculatedCell(XElement srcNode)
        {
            ID = srcNode.Attribute("id").Value;
            Expr = srcNode.Attribute("expr").Value;
            FormatString = srcNode.Attribute("formatString").Value;
        }
    }
}
