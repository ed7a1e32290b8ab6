/*
 * Checks the T-SQL text that SQLEmitter builds from the sample project, one script at a time. The
 * scripts cover guarded database create and drop, dimension and fact tables, foreign keys,
 * dimension and fact inserts, and a login's read access. The last test checks that ExecuteSQL
 * writes its batch followed by GO to standard output.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using JaldeDor.InstantCube.Emitters;
using Xunit;

namespace JaldeDor.InstantCube.Tests
{
    public class SQLEmitterTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each fact, so every test gets its own emitter
        /// over a freshly loaded sample.
        /// </summary>
        private readonly SQLEmitter emitter = new SQLEmitter(Sample.Load());

        [Fact]
        public void CreatesAndDropsDatabase()
        {
            Assert.Equal("IF (DB_ID('SampleDW') IS NULL)\r\n  CREATE DATABASE [SampleDW];\r\n", emitter.EmitCreateDatabase());
            Assert.Equal("IF (DB_ID('SampleDW') IS NOT NULL)\r\n  DROP DATABASE [SampleDW];\r\n", emitter.EmitDropDatabase());
        }

        [Fact]
        public void CreatesDimensionAndFactTables()
        {
            string dimensions = emitter.EmitDimensionTables();
            // The surrogate key comes first as an identity column, ahead of the dimension's own
            // attribute columns.
            Assert.StartsWith("USE [SampleDW];\r\nIF OBJECT_ID('DimProduct', 'U') IS NOT NULL\r\n  DROP TABLE DimProduct;\r\n" +
                "CREATE TABLE [DimProduct](\r\n  ProductSK int IDENTITY(1,1) NOT NULL,\r\n  CategoryKey int,\r\n", dimensions);
            // The parent column of the parent-child employee dimension is nullable, and the
            // primary key stays on the surrogate EmployeeSK.
            Assert.Contains("  EmployeeParent int NULL,\r\n  CONSTRAINT [PK_DimEmployee] PRIMARY KEY CLUSTERED\r\n  (\r\n    EmployeeSK ASC\r\n", dimensions);
            // The date dimension has no surrogate column, so its natural DayKey column is the
            // primary key.
            Assert.Contains("  DayKey int,\r\n  CONSTRAINT [PK_DimDate] PRIMARY KEY CLUSTERED\r\n  (\r\n    DayKey ASC\r\n", dimensions);

            // Measures come first, then one int key column per cube dimension, including ShipDate
            // as a second role of the date key.
            Assert.Contains("CREATE TABLE [FactSales](\r\n  SalesSK int IDENTITY(1,1) NOT NULL,\r\n  Quantity int,\r\n  Amount numeric(18,2),\r\n" +
                "  ProductSK int,\r\n  EmployeeSK int,\r\n  DayKey int,\r\n  ShipDate int,\r\n  CONSTRAINT [PK_FactSales]", emitter.EmitFactTables());
        }

        [Fact]
        public void AddsForeignKeys()
        {
            // The ship-date role gets its own constraint, named after the fact column, and it
            // references DimDate's natural DayKey.
            Assert.Contains("ALTER TABLE FactSales ADD CONSTRAINT FK_FactSales_ShipDate FOREIGN KEY(ShipDate) REFERENCES DimDate(DayKey)\r\n",
                emitter.EmitForeignKeys());
        }

        [Fact]
        public void InsertsDimensionRows()
        {
            string script = emitter.EmitDimensionData();

            // Every value is written as a quoted literal, numeric ones included.
            Assert.Contains("INSERT INTO DimProduct(CategoryKey, CategoryName, ColorKey, ProductKey, ProductName, ProductValue)\r\n" +
                "VALUES ('1', 'Bikes', 'Red', '10', 'Road bike', '499.00')\r\n", script);
            Assert.Contains("INSERT INTO DimDate(YearKey, MonthKey, DayKey)\r\nVALUES ('2026', '202602', '20260201')\r\n", script);
            // The total count catches rows that are emitted twice or skipped.
            Assert.Equal(9, Regex.Matches(script, "INSERT INTO").Count);
        }

        [Fact]
        public void InsertsFactSampleRowsWithinRanges()
        {
            var rows = Regex.Matches(emitter.EmitFactSampleData(),
                @"INSERT INTO FactSales\(Quantity, Amount, ProductSK, EmployeeSK, DayKey, ShipDate\)\r\nVALUES \((.*)\)\r\n");

            // Twenty generated rows. Each field is checked against its range: quantity 1–9, amount
            // 10–500, both surrogate keys 1–3, and both dates drawn from the three DimDate keys.
            Assert.Equal(20, rows.Count);
            foreach (Match row in rows)
            {
                string[] values = row.Groups[1].Value.Split(", ");
                Assert.InRange(int.Parse(values[0]), 1, 9);
                // Amount is parsed with the invariant culture, so a dot decimal separator is
                // expected on any machine locale.
                Assert.InRange(double.Parse(values[1], CultureInfo.InvariantCulture), 10, 500);
                Assert.InRange(int.Parse(values[2]), 1, 3);
                Assert.InRange(int.Parse(values[3]), 1, 3);
                Assert.Contains(values[4], new[] { "20260101", "20260102", "20260201" });
                Assert.Contains(values[5], new[] { "20260101", "20260102", "20260201" });
            }

            // Once every sampleData element is removed, no fact rows are generated at all.
            var withoutSample = new SQLEmitter(Sample.Load(xml => xml.Descendants("sampleData").Remove()));
            Assert.DoesNotContain("INSERT", withoutSample.EmitFactSampleData());
        }

        [Fact]
        public void GrantsReadAccessToLogin()
        {
            // The login is escaped two ways: inside brackets a ] doubles to ]], and inside the N''
            // string literal a quote doubles to ''.
            Assert.Equal("USE [SampleDW];\r\nCREATE USER [DOM\\o'a]]s] FOR LOGIN [DOM\\o'a]]s]\r\n" +
                "ALTER USER [DOM\\o'a]]s] WITH DEFAULT_SCHEMA=[dbo]\r\nEXEC sp_addrolemember N'db_datareader', N'DOM\\o''a]s'\r\n",
                emitter.EmitSecurity("DOM\\o'a]s"));
        }

        [Fact]
        public void ExecuteSQLSendsTheBatchToTheServer()
        {
            string output = Sample.Capture(() => emitter.ExecuteSQL(emitter.EmitCreateDatabase()));

            // The batch text goes to standard output, followed by a newline and a GO line.
            Assert.Equal(emitter.EmitCreateDatabase() + Environment.NewLine + "GO" + Environment.NewLine, output);
        }
    }
}
