/*
 * Builds lists of cube dimensions and cubes from an XML element's children, one item per child in
 * document order.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public class CubeDimensions : List<CubeDimension>
    {
        public CubeDimensions(XElement srcNode)
        {
            foreach (var node in srcNode.Elements("cubeDimension"))
                Add(new CubeDimension(node));
        }
    }

    public class Cubes : List<Cube>
    {
        public Cubes(XElement srcNode, Project project)
        {
            // Every child becomes a cube, whatever its name.
            foreach (var node in srcNode.Elements())
                Add(new Cube(node, project));
         }
    }
}
