/*
 * Reads one KPI element: its id and the MDX expressions of its value, goal, status and trend, all
 * copied as raw strings.
 */
using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public class KPI
    {
        public string ID { get; set; }
        public string ValueExpr { get; set; }
        public string GoalExpr { get; set; }
        public string StatusExpr { get; set; }
        public string TrendExpr { get; set; }

        public KPI(XElement srcNode)
        {
            ID = srcNode.Attribute("id").Value;
            ValueExpr = srcNode.Attribute("valueExpr").Value;
            GoalExpr = srcNode.Attribute("goalExpr").Value;
            StatusExpr = srcNode.Attribute("statusExpr").Value;
            TrendExpr = srcNode.Attribute("trendExpr").Value;
        }
    }
}
