using System;
using System.IO;
using System.Xml.Linq;
using JaldeDor.InstantCube.Model;
using Xunit;

// The stand-ins write to standard output, which the tests capture one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JaldeDor.InstantCube.Tests
{
    /// <summary>
    /// Loads the program's embedded sample project, optionally changed first, and captures what
    /// the stand-ins print.
    /// </summary>
    public static class Sample
    {
        public static XElement Xml()
        {
            return new Parser().Parse(ResourceReader.ReadResourceStr("Sample.xml"));
        }

        public static Project Load(Action<XElement> change = null)
        {
            XElement xml = Xml();
            if (change != null)
                change(xml);
            return new Project(xml);
        }

        public static string Capture(Action action)
        {
            TextWriter original = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return writer.ToString();
        }
    }
}
