/*
 * Loads a whole project from its root XML element in a fixed order: id, connections, namings,
 * default types, dimensions, then cubes. Errors are wrapped like a cube's, so a failing cube
 * surfaces as a project error that holds the cube error.
 */
using System;
using System.Xml.Linq;

namespace JaldeDor
{
	namespace InstantCube
	{
		namespace Model
		{
			public class Project
			{
				public string ID { get; set; }
				public Connections Connections { get; set; }
				public Namings Namings { get; set; }
				public DefaultTypes DefaultTypes { get; set; }
				public Dimensions Dimensions { get; set; }
				public Cubes Cubes { get; set; }

				public Project(XElement srcNode)
				{
					try {
                        ID = srcNode.Attribute("id").Value;
                        Connections = new Connections(srcNode.Element("connections"));
                        Namings = new Namings(srcNode.Element("namings"));
                        DefaultTypes = new DefaultTypes(srcNode.Element("defaultTypes"));
                        // Dimensions and Cubes are given this project before its constructor ends.
                        // Because of this order, Dimensions is already assigned when the Cubes
                        // constructor runs, while Cubes is still null during the Dimensions
                        // constructor.
                        Dimensions = new Dimensions(srcNode.Element("dimensions"), this);
                        Cubes = new Cubes(srcNode.Element("cubes"), this);
                    }
                    catch(ModelErrorException ex) {
                        throw new ModelErrorException(this, ex);
                    }
                    catch(Exception ex) {
                        throw new ModelErrorException(this, ex.Message);
                    }
                }

                public override string ToString()
                {
                    // ID is null if reading the id attribute failed.
                    if(ID != null)
                        return string.Format("Project({0})", ID);
                    else
                        return "Project";
                }
            }
        }
    }
}
