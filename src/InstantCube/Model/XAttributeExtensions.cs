using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public static class XAttributeExtensions
    {
        /// <summary>
        /// The attribute's value, or null when the attribute is absent.
        /// </summary>
        public static string SafeValue(this XAttribute attribute)
        {
            return attribute != null ? attribute.Value : null;
        }
    }
}
