/*
 * Xunit checks on the model built from the sample project. Some tests hand Sample.Load an edit of
 * the XML, applied before the model is read, to break one value and check the error chain or a
 * derived column type. Others check table names, column lists and keys against the sample's
 * dimensions and measure group.
 */
using System.Linq;
using System.Xml.Linq;
using JaldeDor.InstantCube.Model;
using Xunit;

namespace JaldeDor.InstantCube.Tests
{
    public class ModelTests
    {
        [Fact]
        public void LoadsWholeProject()
        {
            Project project = Sample.Load();

            // The dimensions are expected in the order the project declares them.
            Assert.Equal(new[] { "Product", "Employee", "Date" }, project.Dimensions.Keys);
            Assert.IsType<TimeDimension>(project.Dimensions["Date"]);
            Attribute product = project.Dimensions["Product"].Attributes["Product"];
            Assert.Equal("ProductValue", product.Value.FieldName);
            // Color has no name part, so Name stays null. Its visible attribute is false, while
            // Product falls back to true.
            Assert.Null(project.Dimensions["Product"].Attributes["Color"].Name);
            Assert.False(project.Dimensions["Product"].Attributes["Color"].Visible);
            Assert.True(product.Visible);
            Assert.Equal(new[] { "Category" }, product.RelatedRigidAttributes);
            Assert.Equal(new[] { "Color" }, product.RelatedFlexibleAttributes);
            Assert.Equal(new[] { "Category", "Product" }, project.Dimensions["Product"].Hierarchies[0].Attributes);

            Cube cube = Assert.Single(project.Cubes);
            CubeMeasureGroup group = Assert.Single(cube.MeasureGroups);
            Assert.Equal(new[] { "Quantity", "Amount" }, group.Measures.Select(m => m.ID));
            Assert.Equal("ShipDate", group.Dimensions[3].Alias);
            Assert.Equal(500, group.SampleData.Measures["Amount"].MaxValue);
            Assert.Single(cube.CalculatedMembers);
            Assert.Single(cube.CalculatedCells);
            Assert.Equal("AttributeMembers", Assert.Single(cube.CubeActions).TargetType);
            Assert.Equal("0", Assert.Single(cube.KPIs).TrendExpr);
        }

        [Fact]
        public void ErrorNamesTheChainOfParts()
        {
            // An unknown child element fails inside AttributePart. Each enclosing part wraps that
            // model error with " > ", so the message runs from Project down to AttributePart.
            var unknownPart = Assert.Throws<ModelErrorException>(() => Sample.Load(xml =>
                xml.Descendants("attribute").First().Add(new XElement("kee"))));
            Assert.StartsWith("Project(Sample) > Dimension(Product) > Attribute(Category) > AttributePart", unknownPart.Message);
            Assert.EndsWith("Invalid part type", unknownPart.Message);

            // bool.Parse rejects "maybe" with a plain exception. Attribute's second catch turns it
            // into "Attribute(Category): message", so the chain ends there with a colon.
            var badValue = Assert.Throws<ModelErrorException>(() => Sample.Load(xml =>
                xml.Descendants("attribute").First().SetAttributeValue("visible", "maybe")));
            Assert.StartsWith("Project(Sample) > Dimension(Product) > Attribute(Category): ", badValue.Message);

            // CubeSampleDataMeasure has no catch. The parse failure is first caught by
            // CubeMeasureGroup, so no part below the measure group is named.
            var badBound = Assert.Throws<ModelErrorException>(() => Sample.Load(xml =>
                xml.Descendants("sampleData").Single().Element("measure").SetAttributeValue("minValue", "one")));
            Assert.StartsWith("Project(Sample) > Cube(Sales) > CubeMeasureGroup(Sales): ", badBound.Message);
        }

        [Fact]
        public void RegularDimensionHasSurrogateKeyAndParentKey()
        {
            Project project = Sample.Load();
            Dimension product = project.Dimensions["Product"];
            Dimension employee = project.Dimensions["Employee"];

            Assert.Equal("DimProduct", product.GetTableName());
            Assert.Equal("ProductSK", product.GetPrimaryKey());
            Assert.Equal("ProductSK", product.GetKeyAttribute());
            Assert.Same(product.Attributes["Product"], product.GetNaturalKeyAttribute());
            // A null Options adds nothing after the trailing space, so "CategoryKey int " keeps
            // that space.
            Assert.Equal(
                new[] { "ProductSK int IDENTITY(1,1) NOT NULL", "CategoryKey int ", "CategoryName nvarchar(50) ",
                    "ColorKey nvarchar(10) ", "ProductKey int ", "ProductName nvarchar(50) ", "ProductValue numeric(18,2) " },
                product.GetFields().Select(f => f.ID + " " + f.Type + " " + f.Options));
            // The surrogate key is filled by the database, so it is left out of the insert
            // columns.
            Assert.Equal(new[] { "CategoryKey", "CategoryName", "ColorKey", "ProductKey", "ProductName", "ProductValue" },
                product.InsertFieldNames);

            // The parent key column comes after every attribute column.
            Assert.Equal("EmployeeParent", employee.GetFields().Last().ID);
            Assert.Equal(new[] { "EmployeeKey", "EmployeeName", "EmployeeParent" }, employee.InsertFieldNames);
        }

        [Fact]
        public void TimeDimensionIsKeyedByItsLastPart()
        {
            Dimension date = Sample.Load().Dimensions["Date"];

            Assert.Equal("DayKey", date.GetPrimaryKey());
            Assert.Equal("Day", date.GetKeyAttribute());
            // A time dimension has no surrogate key, so it has no separate natural key attribute.
            Assert.Null(date.GetNaturalKeyAttribute());
            Assert.Equal(new[] { "YearKey", "MonthKey", "DayKey" }, date.GetFields().Select(f => f.ID));
            // With no identity column, every field is inserted, the key included.
            Assert.Equal(new[] { "YearKey", "MonthKey", "DayKey" }, date.InsertFieldNames);
        }

        [Fact]
        public void MeasureGroupColumnsFollowMeasuresThenDimensionKeys()
        {
            // The Day part's own type must reach the fact columns that refer to it.
            CubeMeasureGroup group = Sample.Load(xml => xml.Descendants("Day").Single().SetAttributeValue("type", "bigint"))
                .Cubes[0].MeasureGroups[0];

            Assert.Equal("FactSales", group.GetTableName());
            // SalesSK comes from the ID plus the surrogate suffix. DayKey and ShipDate both take
            // Day's key type, found through the Date dimension's primary key.
            Assert.Equal(
                new[] { "SalesSK int", "Quantity int", "Amount numeric(18,2)", "ProductSK int", "EmployeeSK int", "DayKey bigint", "ShipDate bigint" },
                group.GetFields().Select(f => f.ID + " " + f.Type));
            Assert.Equal(new[] { "Quantity", "Amount", "ProductSK", "EmployeeSK", "DayKey", "ShipDate" }, group.GetWriteableFields());

            var keys = group.GetForeignKeys().ToList();
            // Key names end in the local column, so the two references to Date (DayKey and
            // ShipDate) get distinct names.
            Assert.Equal(4, keys.Select(k => k.ID).Distinct().Count());
            ForeignKey shipDate = keys.Last();
            // The aliased column still points at the Date table's primary key.
            Assert.Equal(new[] { "ShipDate", "DimDate", "DayKey" }, new[] { shipDate.LocalField, shipDate.RemoteTable, shipDate.RemoteField });
        }
    }
}
