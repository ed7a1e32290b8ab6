/*
 * Runs Program.Main end to end on the embedded sample project. It checks the SQL script and cube
 * messages that Main writes to standard output, the cube that ends up on the server, and the exit
 * codes and error text when a project file and login come from the arguments.
 */
using System;
using System.IO;
using Microsoft.AnalysisServices;
using Xunit;

namespace JaldeDor.InstantCube.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void DeploysTheSampleEndToEnd()
        {
            string output = Sample.Capture(() => Assert.Equal(0, Program.Main(new string[0])));

            Assert.Contains("CREATE DATABASE [SampleDW];", output);
            Assert.Contains("INSERT INTO FactSales(", output);
            // With no arguments no login is given, so no grant to a database role is emitted.
            Assert.DoesNotContain("sp_addrolemember", output);
            // Splitting on GO plus a newline gives one more piece than there are separators, so
            // seven means seven batches were written.
            Assert.Equal(7, output.Split("GO" + Environment.NewLine).Length - 1);
            Assert.EndsWith("Update Cube Sales" + Environment.NewLine, output);

            var server = new Server();
            server.Connect(Sample.Load().Connections.SSASConnection);
            Assert.True(server.Databases["SampleOLAP"].Cubes.ContainsName("Sales"));
        }

        [Fact]
        public void ReadsTheProjectFileAndLoginFromItsArguments()
        {
            string file = Path.GetTempFileName();
            var error = new StringWriter();
            TextWriter original = Console.Error;
            Console.SetError(error);
            try
            {
                var xml = Sample.Xml();
                File.WriteAllText(file, xml.ToString());
                string output = Sample.Capture(() => Assert.Equal(0, Program.Main(new[] { file, "DOMAIN\\olap" })));
                Assert.Contains("EXEC sp_addrolemember N'db_datareader', N'DOMAIN\\olap'", output);

                // Without the cube's id attribute the project is rejected: Main returns 1, and the
                // error, checked once standard error is restored, starts with the project and cube
                // path.
                xml.Element("cubes").Element("cube").Attribute("id").Remove();
                File.WriteAllText(file, xml.ToString());
                Assert.Equal(1, Program.Main(new[] { file }));
            }
            finally
            {
                Console.SetError(original);
                File.Delete(file);
            }

            Assert.StartsWith("Project(Sample) > Cube: ", error.ToString());
        }
    }
}
