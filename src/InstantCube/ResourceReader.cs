using System.Reflection;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System;

namespace JaldeDor.InstantCube
{
    /// <summary>
    /// This class handles reading resource files from memory
    /// </summary>
    public static class ResourceReader
    {
        /// <summary>
        /// Reads the resource stream
        /// </summary>
        /// <param name="resourceName">The name of the resource to read</param>
        /// <returns>A System.IO.Stream</returns>
        public static Stream ReadResource(string resourceName)
        {
            // normalize the resource name
            Assembly assembly = Assembly.GetExecutingAssembly();
            IEnumerable<string> resourceNames = from r in assembly.GetManifestResourceNames()
                                                where r.EndsWith("." + resourceName)
                                                select r;
            return assembly.GetManifestResourceStream(resourceNames.First());
        }

        /// <summary>
        /// Reads the resource and returns string
        /// </summary>
        /// <param name="resourceName">the resource name</param>
        /// <returns>the string version of the resource</returns>
        public static string ReadResourceStr(string resourceName)
        {
            Stream stream = ReadResource(resourceName);
            StreamReader sr = new StreamReader(stream);
            string result = sr.ReadToEnd();
            sr.Close();
            stream.Close();

            return result;
        }
    }
}
