/*
 * The program's start: reads the project XML file that the first argument names, or else the
 * sample project embedded in the program, then deploys it: the SQL Server database, its tables,
 * keys and rows, read access for the Analysis Services login that a second argument names, then
 * the Analysis Services database with its dimensions and cubes.
 */
using System;
using System.IO;
using JaldeDor.InstantCube.Emitters;
using JaldeDor.InstantCube.Model;

namespace JaldeDor.InstantCube
{
    public class Program
    {
        public static int Main(string[] args)
        {
            string doc = args.Length > 0 ? File.ReadAllText(args[0]) : ResourceReader.ReadResourceStr("Sample.xml");

            Project project;
            try
            {
                project = new Project(new Parser().Parse(doc));
            }
            catch (ModelErrorException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }

            // Tables are dropped fact tables first, so that no foreign key holds a dimension table,
            // and dimension rows are loaded before the fact rows that refer to them.
            var sql = new SQLEmitter(project);
            sql.ExecuteSQL(sql.EmitDropDatabase());
            sql.ExecuteSQL(sql.EmitCreateDatabase());
            sql.ExecuteSQL(sql.EmitFactTables());
            sql.ExecuteSQL(sql.EmitDimensionTables());
            sql.ExecuteSQL(sql.EmitForeignKeys());
            sql.ExecuteSQL(sql.EmitDimensionData());
            sql.ExecuteSQL(sql.EmitFactSampleData());
            if (args.Length > 1)
                sql.ExecuteSQL(sql.EmitSecurity(args[1]));

            using (var ssas = new SSASEmitter(project))
            {
                ssas.EmitDatabase();
                ssas.EmitDataSource();
                ssas.EmitDSV();
                ssas.EmitDimensions();
                ssas.EmitCubes();
            }

            return 0;
        }
    }
}
