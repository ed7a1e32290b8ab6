/*
 * Reads one calculated-member element into its properties; the id, formula and format are copied
 * as raw strings and only visibility is converted to a bool.
 */
using System;
using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public class CalculatedMember
    {
        private string _ID;
        private string _Expr;
        private string _FormatString;
        private bool _Visible;

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string Expr
        {
            get { return _Expr; }
            set { _Expr = value; }
        }
        public string FormatString
        {
            get { return _FormatString; }
            set { _FormatString = value; }
        }
        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; }
        }

        public CalculatedMember(XElement srcNode)
        {
            ID = srcNode.Attribute("id").Value;
            Expr = srcNode.Attribute("expr").Value;
            FormatString = srcNode.Attribute("formatString").Value;
            // bool.Parse accepts only true or false, ignoring case and surrounding whitespace, so
            // 1 or yes throws FormatException; any missing attribute throws
            // NullReferenceException.
            Visible = bool.Parse(srcNode.Attribute("visible").Value);
        }
    }
}
