/*
 * Builds a cube from its XML element by reading its id, then its measure groups (each given the
 * owning project), its calculated members and cells, its actions and its KPIs, and storing each
 * set as an array in document order. Any failure while loading is rethrown as a
 * ModelErrorException that is passed this cube, so the error can name the cube that failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace JaldeDor
{
    namespace InstantCube
    {
        namespace Model
        {
            public class Cube {
                private Project project;
                public string ID { get; set; }
                public CubeMeasureGroup[] MeasureGroups { get; set; }
                public CalculatedMember[] CalculatedMembers { get; set; }
                public CalculatedCell[] CalculatedCells { get; set; }
                public CubeAction[] CubeActions { get; set; }
                public KPI[] KPIs { get; set; }

                public Cube(XElement srcNode, Project project)
                {
                    try
                    {
                        this.project = project;

                        // A missing id attribute throws here and is caught below, leaving ID null,
                        // which is why ToString falls back to plain "Cube".
                        ID = srcNode.Attribute("id").Value;

                        List<CubeMeasureGroup> measureGroupList = new List<CubeMeasureGroup>();
                        // The measureGroups, calculations, actions and kpis elements are all
                        // required, because Element returns null when one is absent and the next
                        // call then throws.
                        foreach (XElement measureGroupNode in srcNode.Element("measureGroups").Elements("measureGroup"))
                            measureGroupList.Add(new CubeMeasureGroup(measureGroupNode, project));
                        MeasureGroups = measureGroupList.ToArray();

                        // Calculated members and cells are read from the same calculations element
                        // and told apart only by element name.
                        CalculatedMembers = srcNode.Element("calculations").Elements("calculatedMember").Select(n => new CalculatedMember(n)).ToArray();
                        CalculatedCells = srcNode.Element("calculations").Elements("calculatedCell").Select(n => new CalculatedCell(n)).ToArray();
                        CubeActions = srcNode.Element("actions").Elements("cubeAction").Select(n => new CubeAction(n)).ToArray();
                        KPIs = srcNode.Element("kpis").Elements("kpi").Select(n => new KPI(n)).ToArray();
                    }
                    catch (ModelErrorException ex)
                    {
                        // An error already raised by a child is wrapped rather than flattened, so
                        // the chain keeps the part that failed inside this cube.
                        throw new ModelErrorException(this, ex);
                    }
                    catch (Exception ex)
                    {
                        // Any other exception keeps only its message.
                        throw new ModelErrorException(this, ex.Message);
                    }
                }

                public override string ToString()
                {
                    if(ID != null)
                        return string.Format("Cube({0})", ID);
                    else
                        return "Cube";
                }
            }
        }
    }
}
