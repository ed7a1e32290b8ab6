/*
 * Deploys the sample project's Analysis Services objects through SSASEmitter one step at a time,
 * then reads them back from the server. The tests check the data source, the data source view, the
 * dimensions, the cubes and every kind of measure-group dimension reference. Deploy points each
 * call at a server named by a new GUID, runs the given steps in order on one emitter, and then
 * reconnects to fetch SampleOLAP. Every Deploy call begins with EmitDatabase.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Xml.Linq;
using JaldeDor.InstantCube.Emitters;
using JaldeDor.InstantCube.Model;
using Microsoft.AnalysisServices;
using Xunit;

namespace JaldeDor.InstantCube.Tests
{
    public class SSASEmitterTests
    {
        /// <summary>
        /// Not readonly: Deploy rewrites its connection string, and one test replaces it with an
        /// edited project before deploying.
        /// </summary>
        private Project project = Sample.Load();

        // Runs the steps on a server of this test's own, then reads the database back from it.
        private Database Deploy(params Action<SSASEmitter>[] steps)
        {
            // Connect reads this same string afterwards, so the read-back reaches the server the
            // steps just wrote to.
            project.Connections.SSASConnection = "Data Source=" + Guid.NewGuid();
            // Capture keeps the emitter's progress messages off the console. Only the replacement
            // test looks at them.
            Sample.Capture(() =>
            {
                using (var emitter = new SSASEmitter(project))
                    foreach (var step in steps)
                        step(emitter);
            });
            return Connect().Databases["SampleOLAP"];
        }

        private Server Connect()
        {
            var server = new Server();
            server.Connect(project.Connections.SSASConnection);
            return server;
        }

        [Fact]
        public void EmitDatabaseReplacesAnExistingOne()
        {
            // A second emitter on the same server deploys again. The server must then hold a
            // single, different database object still named SampleOLAP, and the emitter's output
            // must report an update.
            Database first = Deploy(e => e.EmitDatabase());
            string output = Sample.Capture(() =>
            {
                using (var emitter = new SSASEmitter(project))
                    emitter.EmitDatabase();
            });

            Database second = Assert.Single(Connect().Databases);
            Assert.NotSame(first, second);
            Assert.Equal("SampleOLAP", second.Name);
            Assert.Contains("Update Database SampleOLAP", output);
        }

        [Fact]
        public void EmitsDataSource()
        {
            Database db = Deploy(e => e.EmitDatabase(), e => e.EmitDataSource());

            // The data source points at the SampleDW warehouse through the SQL Server OLE DB
            // provider, using integrated Windows security.
            Assert.Equal("Provider=SQLOLEDB;Data Source=localhost;Integrated Security=SSPI;Initial Catalog=SampleDW",
                db.DataSources["SampleOLAP"].ConnectionString);
        }

        [Fact]
        public void EmitsDataSourceViewWithTablesAndRelations()
        {
            DataSourceView dsv = Deploy(e => e.EmitDatabase(), e => e.EmitDSV()).DataSourceViews["SampleOLAP"];

            Assert.Equal("SampleOLAP", dsv.DataSourceID);
            // Dimension tables are listed before the fact table.
            Assert.Equal(new[] { "DimProduct", "DimEmployee", "DimDate", "FactSales" }, dsv.Schema.Tables.Cast<DataTable>().Select(t => t.TableName));
            // The numeric(18,2) Amount column appears as double in the view's schema.
            Assert.Equal(typeof(double), dsv.Schema.Tables["FactSales"].Columns["Amount"].DataType);
            DataRelation shipDate = dsv.Schema.Relations["FK_FactSales_ShipDate"];
            Assert.Equal("DimDate.DayKey", shipDate.ParentTable.TableName + "." + shipDate.ParentColumns[0].ColumnName);
            // Four relations in all, matching FactSales's four dimension key columns, ShipDate
            // included.
            Assert.Equal(4, dsv.Schema.Relations.Count);
        }

        [Fact]
        public void EmitsDimensionsWithAttributesAndHierarchies()
        {
            Database db = Deploy(e => e.EmitDatabase(), e => e.EmitDimensions());

            Microsoft.AnalysisServices.Dimension product = db.Dimensions["Product"];
            Assert.Equal(DimensionType.Regular, product.Type);
            DimensionAttribute key = product.Attributes["ProductSK"];
            Assert.Equal(AttributeUsage.Key, key.Usage);
            // The surrogate key attribute takes its member names from ProductName.
            Assert.Equal("ProductName", key.NameColumn.ColumnID);
            Assert.Equal(RelationshipType.Rigid, product.Attributes["Product"].AttributeRelationships["Category"].RelationshipType);
            Assert.Equal(RelationshipType.Flexible, product.Attributes["Product"].AttributeRelationships["Color"].RelationshipType);
            // Color stays an attribute of Product, but it gets no visible attribute hierarchy.
            Assert.False(product.Attributes["Color"].AttributeHierarchyVisible);
            Assert.Equal(new[] { "Category", "Product" }, product.Hierarchies["Categories"].Levels.Select(l => l.SourceAttributeID));

            DimensionAttribute manager = db.Dimensions["Employee"].Attributes["Manager"];
            // Parent usage marks the parent-child attribute, keyed on the nullable EmployeeParent
            // column from the SQL table.
            Assert.Equal(AttributeUsage.Parent, manager.Usage);
            Assert.Equal("DimEmployee.EmployeeParent", manager.KeyColumns[0].TableID + "." + manager.KeyColumns[0].ColumnID);

            Microsoft.AnalysisServices.Dimension date = db.Dimensions["Date"];
            // The date dimension is typed Time. Its attributes keep the order Year, Month, Day,
            // and Day is both the key and of type Days.
            Assert.Equal(DimensionType.Time, date.Type);
            Assert.Equal(new[] { "Year", "Month", "Day" }, date.Attributes.Select(a => a.Name));
            Assert.Equal(AttributeType.Days, date.Attributes["Day"].Type);
            Assert.Equal(AttributeUsage.Key, date.Attributes["Day"].Usage);
        }

        [Fact]
        public void EmitsCubesWithMeasuresDimensionsScriptActionsAndKpis()
        {
            Microsoft.AnalysisServices.Cube cube = Deploy(e => e.EmitDatabase(), e => e.EmitCubes()).Cubes["Sales"];

            MeasureGroup group = cube.MeasureGroups["Sales"];
            Assert.Equal("Sales", Assert.Single(group.Partitions).Name);
            Measure amount = group.Measures["Amount"];
            Assert.Equal("FactSales.Amount", amount.Source.TableID + "." + amount.Source.ColumnID);
            // The measure source is Double, consistent with the double column type in the data
            // source view.
            Assert.Equal(OleDbType.Double, amount.Source.DataType);
            Assert.Equal(AggregationFunction.Sum, amount.AggregateFunction);
            Assert.Equal(MeasureDataType.Double, amount.DataType);

            // ShipDate is a second cube dimension built on the Date database dimension.
            Assert.Equal(new[] { "Product", "Employee", "Date", "ShipDate" }, cube.Dimensions.Select(d => d.Name));
            Assert.Equal("Date", cube.Dimensions["ShipDate"].DimensionID);
            // Index 3 follows the cube dimension order asserted above, so this is ShipDate. Its
            // Day granularity binds to FactSales.ShipDate rather than DayKey.
            var shipDate = (RegularMeasureGroupDimension)group.Dimensions[3];
            MeasureGroupAttribute granularity = shipDate.Attributes["Day"];
            Assert.Equal(MeasureGroupAttributeType.Granularity, granularity.Type);
            Assert.Equal("FactSales.ShipDate", granularity.KeyColumns[0].TableID + "." + granularity.KeyColumns[0].ColumnID);
            Assert.Equal("ProductSK", ((RegularMeasureGroupDimension)group.Dimensions[0]).Attributes[0].Name);

            // The whole calculation script is a single command that starts with CALCULATE and
            // holds the calculated member, the default member and the scoped assignment.
            string mdx = Assert.Single(cube.MdxScripts["MDX"].Commands).Text;
            Assert.StartsWith("CALCULATE;", mdx);
            Assert.Contains("CREATE MEMBER CURRENTCUBE.[Measures].[Average Price] AS \r\n[Measures].[Amount] / [Measures].[Quantity], FORMAT_STRING = \"Currency\", VISIBLE = 1;", mdx);
            Assert.Contains("ALTER CUBE CURRENTCUBE UPDATE DIMENSION Date, DEFAULT_MEMBER = [Date].[Year].&[2026];", mdx);
            // Inside this scope, Amount for year 2026 is multiplied by 1.1.
            Assert.Contains("SCOPE (([Measures].[Amount], [Date].[Year].&[2026]));\r\n\tTHIS = [Measures].[Amount] * 1.1;", mdx);

            StandardAction action = cube.Actions["ProductPage"];
            // Comparing one object array reports all three fields together when any of them
            // differs.
            Assert.Equal(new object[] { ActionType.Url, ActionTargetType.AttributeMembers, "Show product" }, new object[] { action.Type, action.TargetType, action.Caption });
            Assert.Equal("1000", cube.Kpis["Revenue"].Goal);
        }

        [Fact]
        public void EmitsEachKindOfDimensionReference()
        {
            // The first three cubeDimension elements are edited before loading, one reference kind
            // each. The fourth keeps the regular default.
            project = Sample.Load(xml =>
            {
                var cubeDimensions = xml.Descendants("cubeDimension").ToList();
                cubeDimensions[0].SetAttributeValue("refType", "manyToMany");
                cubeDimensions[0].SetAttributeValue("bridgeMeasureGroup", "Bridge");
                cubeDimensions[1].SetAttributeValue("refType", "Indirect");
                cubeDimensions[1].SetAttributeValue("bridgeDimension", "Product");
                cubeDimensions[2].SetAttributeValue("refType", "Degenerate");
            });
            // Measure-group dimensions follow the cube dimension order, so indexes 0 to 3 match
            // the edited elements.
            var dimensions = Deploy(e => e.EmitDatabase(), e => e.EmitCubes()).Cubes["Sales"].MeasureGroups["Sales"].Dimensions;

            Assert.Equal("Bridge", Assert.IsType<ManyToManyMeasureGroupDimension>(dimensions[0]).MeasureGroupID);
            var reference = Assert.IsType<ReferenceMeasureGroupDimension>(dimensions[1]);
            // The indirect reference reaches Employee through Product as the intermediate cube
            // dimension.
            Assert.Equal(new[] { "Employee", "Product" }, new[] { reference.CubeDimensionID, reference.IntermediateCubeDimensionID });
            Assert.Equal("Date", Assert.IsType<DegenerateMeasureGroupDimension>(dimensions[2]).CubeDimensionID);
            // The untouched fourth element still yields a regular reference.
            Assert.IsType<RegularMeasureGroupDimension>(dimensions[3]);
        }
    }
}
