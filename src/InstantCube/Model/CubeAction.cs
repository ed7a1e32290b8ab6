/*
 * Reads one cube action element, copying each attribute as a raw string; the target type and the
 * action type are parsed by name only when the action is emitted.
 */
using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public class CubeAction
    {
        public string ID { get; set; }
        public string Caption { get; set; }
        public string Expr { get; set; }
        public string Condition { get; set; }
        public string Target { get; set; }
        public string TargetType { get; set; }
        public string ActionType { get; set; }

        public CubeAction(XElement srcNode)
        {
            ID = srcNode.Attribute("id").Value;
            Caption = srcNode.Attribute("caption").Value;
            Expr = srcNode.Attribute("expr").Value;
            Condition = srcNode.Attribute("condition").Value;
            Target = srcNode.Attribute("target").Value;
            TargetType = srcNode.Attribute("targetType").Value;
            ActionType = srcNode.Attribute("actionType").Value;
        }
    }
}
