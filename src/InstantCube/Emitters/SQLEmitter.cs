/*
 * Generates T-SQL scripts from a Project and runs them over OLE DB. Each Emit method returns a
 * whole script as text, and every script that touches tables starts with USE of the project's SQL
 * database. ExecuteSQL sends one script as a single command. The scripts depend on one another:
 * the database must exist before the tables, and both dimension and fact tables must exist before
 * foreign keys and data. Once foreign keys are in place, dimension rows must be loaded before the
 * fact rows that refer to them. Private helpers build the drop, create-table and comma-separated
 * fragments.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using System.Collections.Generic;
using JaldeDor.InstantCube.Model;

namespace JaldeDor.InstantCube.Emitters
{
    public class SQLEmitter
    {
        public Project Project { get; set; }

        public SQLEmitter(Project project)
        {
            this.Project = project;
        }

        /// <summary>
        /// Opens a new connection for each call and runs the whole script as one batch. Errors
        /// propagate to the caller, and finally closes the connection either way.
        /// </summary>
        public void ExecuteSQL(string sqlCmd)
        {
            OleDbConnection conn = new OleDbConnection(this.Project.Connections.OLEDBConnection);

            try
            {
                var cmd = new OleDbCommand(sqlCmd, conn);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            finally
            {
                conn.Close();
            }
        }

        public string EmitCreateDatabase()
        {
            var sb = new StringBuilder();

            // DB_ID yields NULL for an absent database, so rerunning this script leaves an
            // existing database in place.
            sb.Append("IF (DB_ID('");
            sb.Append(this.Project.Namings.SqlDbName);
            sb.Append("') IS NULL)\r\n");
            sb.Append("  CREATE DATABASE [");
            sb.Append(this.Project.Namings.SqlDbName);
            sb.Append("];\r\n");

            return sb.ToString();
        }

        public string EmitDropDatabase()
        {
            var sb = new StringBuilder();

            // Drops the database only when it exists, so the script also runs on a server that
            // lacks it.
            sb.Append("IF (DB_ID('");
            sb.Append(this.Project.Namings.SqlDbName);
            sb.Append("') IS NOT NULL)\r\n");
            sb.Append("  DROP DATABASE [");
            sb.Append(this.Project.Namings.SqlDbName);
            sb.Append("];\r\n");

            return sb.ToString();
        }

        public string EmitFactTables()
        {
            var sb = new StringBuilder();

            sb.Append("USE [");
            sb.Append(this.Project.Namings.SqlDbName);
            sb.Append("];\r\n");

            foreach (Cube cube in this.Project.Cubes)
            {
                foreach (CubeMeasureGroup msgroup in cube.MeasureGroups)
                {
                    // Dropping each table before creating it lets the script be rerun; dropping a
                    // fact table also removes its own foreign key constraints.
                    sb.Append(this.EmitDropTable(msgroup.GetTableName()));
                    sb.Append(this.EmitTable(msgroup.GetFields(), msgroup.GetTableName(), msgroup.GetPrimaryKey()));
                }
            }

            return sb.ToString();
        }

        public string EmitDimensionTables()
        {
            var sb = new StringBuilder();

            sb.Append("USE [");
            sb.Append(this.Project.Namings.SqlDbName);
            sb.Append("];\r\n");

            foreach (Dimension dimension in this.Project.Dimensions.Values)
            {
                // SQL Server refuses to drop a table that a foreign key still references. When
                // rebuilding, the fact-table script, which drops the referencing tables, has to
                // run before this one.
                sb.Append(this.EmitDropTable(dimension.GetTableName()));
                sb.Append(this.EmitTable(dimension.GetFields(), dimension.GetTableName(), dimension.GetPrimaryKey()));
            }

            return sb.ToString();
        }


        public string EmitSecurity(string ssasUsername)
        {
            var sb = new StringBuilder();

            // The login is escaped two ways: ] is doubled for the bracketed identifiers and ' is
            // doubled for the N'' string literal. A null name becomes empty.
            var bracketName = (ssasUsername ?? "").Replace("]", "]]");
            var literalName = (ssasUsername ?? "").Replace("'", "''");

            sb.Append("USE [");
            sb.Append(this.Project.Namings.SqlDbName);
            sb.Append("];\r\n");

            sb.Append(string.Format("CREATE USER [{0}] FOR LOGIN [{0}]\r\n", bracketName));
            sb.Append(string.Format("ALTER USER [{0}] WITH DEFAULT_SCHEMA=[dbo]\r\n", bracketName));
            // Membership in db_datareader lets the user read every table in the database.
            sb.Append(string.Format("EXEC sp_addrolemember N'db_datareader', N'{0}'\r\n", literalName));

            return sb.ToString();
        }

        public string EmitForeignKeys()
        {
            var sb = new StringBuilder();

            sb.Append("USE [");
            sb.Append(this.Project.Namings.SqlDbName);
            sb.Append("];\r\n");

            foreach (Cube cube in this.Project.Cubes)
            {
                foreach (CubeMeasureGroup msgroup in cube.MeasureGroups)
                {
                    // Emits one ALTER TABLE per foreign key, from the fact table's local field to
                    // the referenced table and field; both tables must already exist.
                    foreach (ForeignKey fk in msgroup.GetForeignKeys())
                    {
                        sb.Append("ALTER TABLE ");
                        sb.Append(msgroup.GetTableName());
                        sb.Append(" ADD CONSTRAINT ");
                        sb.Append(fk.ID);
                        sb.Append(" FOREIGN KEY(");
                        sb.Append(fk.LocalField);
                        sb.Append(") REFERENCES ");
                        sb.Append(fk.RemoteTable);
                        sb.Append("(");
                        sb.Append(fk.RemoteField);
                        sb.Append(")");
                        sb.Append("\r\n");
                    }
                }
            }

            return sb.ToString();
        }

        public string EmitDimensionData()
        {
            var sb = new StringBuilder();

            sb.Append("USE [");
            sb.Append(this.Project.Namings.SqlDbName);
            sb.Append("];\r\n");
            sb.Append("SET NOCOUNT ON;\r\n");

            foreach (Dimension dimension in this.Project.Dimensions.Values)
            {
                foreach (Row value in dimension.Values)
                {
                    sb.Append("INSERT INTO ");
                    sb.Append(dimension.GetTableName());
                    sb.Append("(");
                    // Column order comes from InsertFieldNames, so each Row must hold its values
                    // in that same order.
                    sb.Append(this.EmitCommaSeparatedList(dimension.InsertFieldNames));
                    sb.Append(")\r\nVALUES (");
                    // Every value, numbers included, becomes a quoted string literal with embedded
                    // quotes doubled: O'Neil becomes 'O''Neil'. SQL Server converts it to the
                    // column type on insert.
                    sb.Append(this.EmitCommaSeparatedList(value, (str => ("'" + str.Replace("'", "''") + "'"))));
                    sb.Append(")\r\n");
                }
            }

            return sb.ToString();
        }

        public string EmitFactSampleData()
        {
            var sb = new StringBuilder();

            sb.Append("USE [");
            sb.Append(this.Project.Namings.SqlDbName);
            sb.Append("];\r\n");
            sb.Append("SET NOCOUNT ON;\r\n");

            var random = new Random();

            foreach (Cube cube in this.Project.Cubes)
            {
                foreach (CubeMeasureGroup msgroup in cube.MeasureGroups)
                {
                    // Measure groups without sample data get no rows.
                    if (msgroup.SampleData == null)
                        continue;

                    for (int i = 0; i < msgroup.SampleData.Quantity; i++)
                    {
                        sb.Append("INSERT INTO ");
                        sb.Append(msgroup.GetTableName());
                        sb.Append("(");
                        // The VALUES built below list every measure first and then one key per
                        // dimension, so GetWriteableFields must return its columns in that same
                        // order.
                        sb.Append(this.EmitCommaSeparatedList(msgroup.GetWriteableFields()));
                        sb.Append(")\r\nVALUES (");

                        foreach (CubeMeasure measure in msgroup.Measures)
                        {
                            // A measure with no matching sample entry makes this lookup throw
                            // KeyNotFoundException.
                            var data = msgroup.SampleData.Measures[measure.ID];

                            // Integer columns get a value from MinValue up to but excluding
                            // MaxValue: with 10 and 50, Next(40) returns 0 to 39, giving 10 to 49.
                            // A maximum below the minimum makes Next throw.
                            if (measure.Type.StartsWith("int") || measure.Type.StartsWith("bigint"))
                            {
                                int num = random.Next((int)(data.MaxValue - data.MinValue));
                                num += (int)data.MinValue;
                                sb.Append(num);
                            }
                            else
                            {
                                double value = random.NextDouble();
                                // Other types get a value scaled into MinValue to MaxValue: with
                                // 10 and 50 and a draw of 0.25, the result is 20.00.
                                value = data.MinValue + (data.MaxValue - data.MinValue) * value;
                                // The invariant culture keeps the decimal separator a period
                                // whatever the machine's locale, as SQL literals require.
                                string str = value.ToString("f2", System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                                sb.Append(str);
                            }

                            sb.Append(", ");
                        }

                        // The separator goes before every dimension but the first, because the
                        // measure loop already ended with a comma.
                        string sep = "";
                        foreach (CubeDimension dimension in msgroup.Dimensions)
                        {
                            sb.Append(sep);
                            sep = ", ";

                            var d = this.Project.Dimensions[dimension.ID];

                            // For a time dimension, a random row is picked and its primary key
                            // value is copied unquoted, taken from the key column's position in
                            // InsertFieldNames.
                            if (d is TimeDimension)
                            {
                                var num = random.Next(d.Values.Count);
                                var values = d.Values[num];
                                var keypos = d.InsertFieldNames.ToList().IndexOf(d.GetPrimaryKey());
                                sb.Append(values[keypos]);
                            }
                            else
                            {
                                // Other dimensions get an integer from 1 to the dimension's row
                                // count, inclusive.
                                var num = random.Next(d.Values.Count) + 1;
                                sb.Append(num);
                            }
                        }

                        sb.Append(")\r\n");
                    }
                }
            }

            return sb.ToString();
        }

        private string EmitDropTable(string tableName)
        {
            var sb = new StringBuilder();

            // The 'U' type limits the match to user tables.
            sb.Append("IF OBJECT_ID('");
            sb.Append(tableName);
            sb.Append("', 'U') IS NOT NULL\r\n");
            sb.Append("  DROP TABLE ");
            sb.Append(tableName);
            sb.Append(";\r\n");

            return sb.ToString();
        }

        private string EmitTable(IEnumerable<FieldInfo> fields, string tableName, string primaryKey)
        {
            var sb = new StringBuilder();

            sb.Append("CREATE TABLE [");
            sb.Append(tableName);
            sb.Append("](\r\n");
            sb.Append(this.EmitFields(fields));
            // Every field line ends with a comma, which this constraint clause then follows; for a
            // table FactSales the constraint is named PK_FactSales.
            sb.Append("  CONSTRAINT [PK_" + tableName + "] PRIMARY KEY CLUSTERED\r\n");
            sb.Append("  (\r\n");
            sb.Append("    " + primaryKey + " ASC\r\n");
            sb.Append("  )\r\n);\r\n");

            return sb.ToString();
        }

        private string EmitFields(IEnumerable<FieldInfo> fields)
        {
            var sb = new StringBuilder();
            foreach (var field in fields)
            {
                sb.Append("  " + field.ID);
                sb.Append(" ");
                sb.Append(field.Type);

                // Options are appended verbatim after the type; a null or empty value adds
                // nothing.
                if (!string.IsNullOrEmpty(field.Options))
                {
                    sb.Append(" ");
                    sb.Append(field.Options);
                }

                sb.Append(",\r\n");
            }
            return sb.ToString();
        }


        private string EmitCommaSeparatedList(IEnumerable<string> lst)
        {
            return this.EmitCommaSeparatedList(lst, (str => str));
        }

        /// <summary>
        /// Joins the mapped strings with a comma and space, with no trailing separator; an empty
        /// sequence gives an empty string.
        /// </summary>
        private string EmitCommaSeparatedList(IEnumerable<string> lst, Func<string, string> func)
        {
            var sb = new StringBuilder();
            string sep = "";

            foreach (string str in lst)
            {
                sb.Append(sep);
                sep = ", ";

                sb.Append(func(str));
            }

            return sb.ToString();
        }
    }
}
