// Generates the SSAS entities (based on the XML model information stored in "InstantCube")
// into an instance of Analysis Services.

using System;
using System.Data;
using System.Xml.Linq;
using JaldeDor.InstantCube.Model;
using System.Data.OleDb;
using Microsoft.AnalysisServices;
using System.Text;
using System.Collections.Generic;
using Attribute = JaldeDor.InstantCube.Model.Attribute;
using Dimension = JaldeDor.InstantCube.Model.Dimension;
using Cube = JaldeDor.InstantCube.Model.Cube;
using Hierarchy = JaldeDor.InstantCube.Model.Hierarchy;
using CubeDimension = JaldeDor.InstantCube.Model.CubeDimension;

namespace JaldeDor.InstantCube.Emitters
{
    /// <summary>
    /// Drives the whole build on one Analysis Services connection, and the public Emit methods must
    /// run in order: EmitDatabase, EmitDataSource, EmitDSV, EmitDimensions, EmitCubes. Each later
    /// step fetches the database by dbName and binds to objects the earlier steps created under
    /// that same ID. EmitDSV uses the data source with ID dbName, dimensions and cubes bind to the
    /// view with ID dbName, and cubes reference the shared dimensions by their IDs.
    /// </summary>
    public class SSASEmitter : IDisposable
    {
        //
        // using "SSAS" as the backend engine
        //
        private Server server;

        /// <summary>
        /// Copied from the project once in the constructor and reused as the database name, the
        /// data source ID and name, and the data source view ID and name.
        /// </summary>
        private string dbName;

        /// <summary>
        /// The server connection and dbName are read from the project only in the constructor, so
        /// assigning another project later changes the model being emitted but not the target
        /// server or database.
        /// </summary>
        public Project Project
        {
            get;
            set;
        }

        //
        // SSASEmitter constructor.
        //
        public SSASEmitter(Project project)
        {
            // Assigned first because the connection string and the database name below are both
            // read from the project.
            Project = project;

            // connect to server
            server = new Server();
            // Opens the session used by every Emit method; Dispose closes it.
            server.Connect(Project.Connections.SSASConnection);

            // The database name can be set here without the database existing yet; EmitDatabase
            // creates it.
            dbName = Project.Namings.SsasDbName;
        }

        public void EmitDatabase()
        {
            // Check if Db already Exists
            if (server.Databases.ContainsName(dbName))
            {
                // remove old version (DROP)
                server.Databases[dbName].Drop();
                // Drop deletes the database on the server, and Remove takes it out of the local
                // collection so the Add below does not clash with a stale entry of the same name.
                server.Databases.Remove(dbName);
                // Commits the removal before the new database of the same name is created.
                server.Update();
            }

            // Create & Add to database collection 
            Database db = server.Databases.Add(dbName);
            // Sends the new, still empty database to the server so the later Emit methods can find
            // it by name.
            db.Update();
        }

        /// <summary>
        /// Creates one relational data source whose ID and name both equal dbName; EmitDSV later
        /// points its view at it through that ID.
        /// </summary>
        public void EmitDataSource()
        {
            // Expects the database created by EmitDatabase.
            Database db = server.Databases[dbName];
            
            // Create
            RelationalDataSource relDataSource = new RelationalDataSource(dbName,dbName);
            // Appends the catalog to the project's OLE DB string, so that string must end with a
            // semicolon for "Initial Catalog=" to form its own key. For example, a string ending
            // in ";" followed by catalog Sales yields "...;Initial Catalog=Sales".
            relDataSource.ConnectionString = Project.Connections.OLEDBConnection +
                "Initial Catalog=" +
                Project.Namings.SqlDbName;
            // Added to the database before Update so the data source is sent to the server as part
            // of it.
            db.DataSources.Add(relDataSource);
            // Update
            relDataSource.Update();

        }

        //
        // Create DataSourceView structure via existing server-side DB object
        //
        public void EmitDSV()
        {
            // Expects the database and the data source from the two earlier steps.
            Database db = server.Databases[dbName];

            //
            // construct DSV via ADO.NET objects
            //
            
            // DSV object...
            DataSourceView dsv = new DataSourceView(dbName);
            // The view is attached before its schema is filled; its tables and relations are held
            // as an ADO.NET DataSet.
            db.DataSourceViews.Add(dsv);
            // into the .Schema property, we need to fill and ADO.NET DataSet structure with our tables, keys and relations
            dsv.Schema = new DataSet();

            //
            // first prepare dimension tables
            //
            foreach (Dimension dim in Project.Dimensions.Values)
            {
                // Dimension tables are added before any measure table so that every foreign key
                // below can find its remote table by name in the schema.
                EmitDSVTable(dsv, dim.GetTableName(), dim.GetFields(), dim.GetPrimaryKey());
            }

            //
            // now the cube's measure tables and their relation to dimension tables
            //
            foreach (Cube cube in Project.Cubes)
            {
                foreach (CubeMeasureGroup measureGroup in cube.MeasureGroups)
                {
                    // The returned table is kept so the measure group's foreign key columns can be
                    // looked up on it.
                    DataTable measureTable = EmitDSVTable(dsv, measureGroup.GetTableName(), measureGroup.GetFields(), measureGroup.GetPrimaryKey());

                    // Each foreign key becomes one relation from a dimension table to this measure
                    // table.
                    foreach (ForeignKey foreignKey in measureGroup.GetForeignKeys())
                    {
                        // RemoteTable must name a dimension table added above, and RemoteField one
                        // of its columns.
                        DataColumn remoteTableColumn = dsv.Schema.Tables[foreignKey.RemoteTable].Columns[foreignKey.RemoteField];
                        // LocalField must be one of the measure group's own fields.
                        DataColumn localTableColumn = measureTable.Columns[foreignKey.LocalField];
                        // The dimension column is the parent and the measure column is the child;
                        // the parent already carries the unique primary key constraint set in
                        // EmitDSVTable. The relation is named by the foreign key ID.
                        DataRelation dr = new DataRelation(foreignKey.ID, remoteTableColumn, localTableColumn);
                        // Both tables are in the same DataSet, which adding a relation to it
                        // requires.
                        dsv.Schema.Relations.Add(dr);
                    }
                }
            }

            // finally, Update
            dsv.DataSourceID = dbName;
            // Sends the view and its schema to the server; the data source must exist by then.
            dsv.Update();
        }

        //
        // Emit "shared" dimensions, as seen by all cubes
        //
        public void EmitDimensions()
        {
            // Each model dimension becomes one database-level dimension bound to the view named
            // dbName, so EmitDSV must have run.
            Database db = server.Databases[dbName];

            //
            // dimension objects should also carry the table content so that it could be browsed by client
            // also, they could be reused as key sources for the cubes
            //
            foreach (Dimension dimModel in Project.Dimensions.Values)
            {
                // The model ID serves as both the ID and the name, and cubes later reference the
                // dimension by it.
                Microsoft.AnalysisServices.Dimension dimAS = new Microsoft.AnalysisServices.Dimension(dimModel.ID);
                dimAS.Description = dimModel.ID;
                dimAS.Source = new DataSourceViewBinding(dbName);
                // Time dimensions get no surrogate key attribute; their "day" attribute is made
                // the key in EmitAttribute.
                if (dimModel is TimeDimension)
                    dimAS.Type = DimensionType.Time;
                else
                {
                    dimAS.Type = DimensionType.Regular;
                    // The hidden surrogate key attribute is added before the model attributes so
                    // it exists when their relationships are built.
                    EmitSurrogateKeyAttribute(dimModel, dimAS);
                }
                foreach (Attribute att in dimModel.Attributes.Values)
                {
                    // Attributes must exist before the hierarchies, because hierarchy levels refer
                    // to attribute IDs.
                    EmitAttribute(dimModel, dimAS, att);
                }
                foreach (Hierarchy hierarchy in dimModel.Hierarchies)
                {
                    // Parent-child hierarchies add an extra attribute here instead of a user
                    // hierarchy.
                    EmitHierarchy(dimAS, hierarchy, dimModel);
                }
                // Must be added to the database before Update.
                db.Dimensions.Add(dimAS);

                // ExpandFull sends the attributes and hierarchies together with the dimension.
                dimAS.Update(UpdateOptions.ExpandFull);
            }
        }

        //
        // Emit Cube structure to SSAS
        //
        public void EmitCubes()
        {
            // Relies on the dimensions from EmitDimensions, since the cube dimensions created in
            // EmitCubeDimension refer to them by ID.
            Database db = server.Databases[dbName];

            foreach (Cube modelCube in Project.Cubes)
            {
                // The cube's name is its model ID.
                Microsoft.AnalysisServices.Cube olapCube = db.Cubes.Add(modelCube.ID);
                olapCube.Source = new Microsoft.AnalysisServices.DataSourceViewBinding(dbName);
                // Sets the cube to MOLAP storage; each partition below gets the same mode.
                olapCube.StorageMode = Microsoft.AnalysisServices.StorageMode.Molap;
                // cube level default measure
                olapCube.DefaultMeasure = "";

                // the measures are organized by groups, coming from the same measure table
                foreach (CubeMeasureGroup measureGroup in modelCube.MeasureGroups)
                {
                    // new measure group within the cube
                    Microsoft.AnalysisServices.MeasureGroup olapMeasureGroup = olapCube.MeasureGroups.Add(measureGroup.ID);


                    // each group will have one partition 
                    Partition part = olapMeasureGroup.Partitions.Add(measureGroup.ID);
                    // Each measure group gets exactly one partition with the group's ID.
                    part.StorageMode = Microsoft.AnalysisServices.StorageMode.Molap;

                    // now measures
                    foreach (CubeMeasure measure in measureGroup.Measures)
                    {
                        // Measures are added before the dimensions; the two do not depend on each
                        // other.
                        EmitMeasure(measureGroup, olapMeasureGroup, measure);
                    }

                    // finally, cube dimension to measure's relation
                    foreach (CubeDimension cubeDim in measureGroup.Dimensions)
                    {
                        // Creates the cube dimension on first use, so a dimension shared by
                        // several measure groups is added to the cube once.
                        EmitCubeDimension(modelCube, measureGroup, olapCube, olapMeasureGroup, cubeDim);
                    }
                };

                // Emit MDX for loading the cube
                string mdxStr = EmitMDX(modelCube);
                // The whole generated script becomes a single command.
                Command mdx = new Command(mdxStr);
                // Each cube gets exactly one MDX script, named "MDX".
                olapCube.MdxScripts.Add("MDX").Commands.Add(mdx);

                // Emit Actions
                EmitActions(modelCube, olapCube);

                // Emit KPIs
                EmitKPIs(modelCube, olapCube);

                // Update cube (including all actions, measures, etc) 
                olapCube.Update(UpdateOptions.ExpandFull);
            }
        }

        /// <summary>
        /// Copies each model action into a standard action whose ID and name are both the action
        /// ID.
        /// </summary>
        private void EmitActions(Cube modelCube, Microsoft.AnalysisServices.Cube olapCube)
        {
            foreach (CubeAction action in modelCube.CubeActions)
            {
                // Only standard actions are produced here.
                Microsoft.AnalysisServices.StandardAction stdAction = new Microsoft.AnalysisServices.StandardAction(action.ID, action.ID);
                stdAction.Caption = action.Caption;
                stdAction.Expression = action.Expr;
                stdAction.Condition = action.Condition;
                stdAction.Target = action.Target;
                // The target type is parsed from its name, ignoring case, so "cells" gives Cells.
                // An unknown name makes Enum.Parse throw and stops the whole cube build.
                stdAction.TargetType = (Microsoft.AnalysisServices.ActionTargetType)Enum.Parse(typeof(Microsoft.AnalysisServices.ActionTargetType), action.TargetType, true);
                // The action type is parsed the same way, so "url" gives Url.
                stdAction.Type = (Microsoft.AnalysisServices.ActionType)Enum.Parse(typeof(Microsoft.AnalysisServices.ActionType), action.ActionType, true);

                // Actions are only added here; they reach the server when EmitCubes updates the
                // cube with ExpandFull.
                olapCube.Actions.Add(stdAction);
            }
        }

        /// <summary>
        /// Adds one KPI per model KPI, with the same ID and name.
        /// </summary>
        private void EmitKPIs(Cube modelCube, Microsoft.AnalysisServices.Cube cube)
        {
            // Each KPI's four expressions are copied as MDX text without any checks.
            foreach (KPI modelKPI in modelCube.KPIs)
            {
                // The KPI ID is used as both its ID and its name.
                Kpi kpi = new Kpi(modelKPI.ID, modelKPI.ID);
                kpi.Value = modelKPI.ValueExpr;
                kpi.Goal = modelKPI.GoalExpr;
                kpi.Status = modelKPI.StatusExpr;
                kpi.Trend = modelKPI.TrendExpr;

                // The KPIs are sent with the cube's ExpandFull update.
                cube.Kpis.Add(kpi);
            }
        }

        /// <summary>
        /// Builds the cube's script in a fixed order: CALCULATE, then calculated members, then
        /// default members, then calculated cells.
        /// </summary>
        private string EmitMDX(Cube cube)
        {
            // Each statement is appended as text, so IDs and expressions must already be valid
            // MDX.
            StringBuilder sbMDX = new StringBuilder();

            // CALCULATE comes first so the cube's aggregated values are computed before the
            // statements that follow.
            sbMDX.Append("CALCULATE;\r\n\r\n");

            // emit any calculated members
            foreach (CalculatedMember calcMember in cube.CalculatedMembers)
            {
                // For a member with ID X, expression E, format "0.0" and Visible true, the output
                // is "CREATE MEMBER CURRENTCUBE.X AS E, FORMAT_STRING = "0.0", VISIBLE = 1;".
                sbMDX.Append("\r\nCREATE MEMBER CURRENTCUBE.");
                sbMDX.Append(calcMember.ID);
                sbMDX.Append(" AS \r\n");
                sbMDX.Append(calcMember.Expr);

                // FORMAT_STRING is written only when a format is given; VISIBLE is always written.
                if (!string.IsNullOrEmpty(calcMember.FormatString))
                {
                    sbMDX.Append(", FORMAT_STRING = \"");
                    sbMDX.Append(calcMember.FormatString);
                    sbMDX.Append("\"");
                }

                sbMDX.Append(", VISIBLE = ");
                // Writes VISIBLE as 1 or 0 rather than true or false.
                sbMDX.Append(calcMember.Visible ? "1" : "0");
                sbMDX.Append(";\r\n");
            }

            // Emit default members
            foreach (CubeMeasureGroup cubeMG in cube.MeasureGroups)
            {
                // Walks the dimensions per measure group, so a dimension used by two groups emits
                // its ALTER statement twice.
                foreach (CubeDimension cubeDim in cubeMG.Dimensions)
                {
                    // The default member is read from the shared project dimension, looked up by
                    // the cube dimension ID.
                    Dimension dimension = Project.Dimensions[cubeDim.ID];
                    // Dimensions without a default member produce no statement.
                    if (!string.IsNullOrEmpty(dimension.DefaultMember))
                    {
                        sbMDX.Append("\r\nALTER CUBE CURRENTCUBE UPDATE DIMENSION ");
                        sbMDX.Append(cubeDim.ID);
                        sbMDX.Append(", DEFAULT_MEMBER = ");
                        sbMDX.Append(dimension.DefaultMember);
                        sbMDX.Append(";\r\n");
                    }

                }
            }

            // Emit any calculated cells
            foreach (CalculatedCell calcCell in cube.CalculatedCells)
            {
                // Each calculated cell becomes a SCOPE block whose subcube is the cell ID, with
                // THIS set to the expression.
                sbMDX.Append("\r\nSCOPE (");
                sbMDX.Append(calcCell.ID);
                sbMDX.Append(");\r\n");
                sbMDX.Append("\tTHIS = ");
                sbMDX.Append(calcCell.Expr);
                sbMDX.Append(";\r\n");

                // The format assignment is placed inside the scope, so it applies only to that
                // subcube.
                if (!string.IsNullOrEmpty(calcCell.FormatString))
                {
                    sbMDX.Append("FORMAT_STRING(THIS) = \"");
                    sbMDX.Append(calcCell.FormatString);
                    sbMDX.Append("\";\r\n");
                }

                // Closes the block opened above.
                sbMDX.Append("END SCOPE\r\n");
            }

            // For a cube with no calculated members, defaults or cells, the script is just
            // "CALCULATE;" followed by two line breaks.
            return sbMDX.ToString();
        }

        /// <summary>
        /// Builds one schema table for the view and returns it so callers can attach relations.
        /// </summary>
        private DataTable EmitDSVTable(DataSourceView dsv, string tableName, IEnumerable<FieldInfo> fields, string primaryKey)
        {
            // Each field becomes a column whose .NET type comes from DetermineType.
            DataTable dimensionTable = new DataTable();
            dimensionTable.TableName = tableName;
            foreach (FieldInfo field in fields)
            {
                // Fields with an unmapped SQL type get object columns.
                dimensionTable.Columns.Add(new DataColumn(field.ID, DetermineType(field.Type)));
            }
            // These extended properties map the schema table to the relational table
            // dbo.<tableName>, with the friendly name set to the table name.
            dimensionTable.ExtendedProperties.Add("TableType", "Table");
            dimensionTable.ExtendedProperties.Add("FriendlyName", dimensionTable.TableName);
            dimensionTable.ExtendedProperties.Add("DbSchemaName", "dbo");
            dimensionTable.ExtendedProperties.Add("DbTableName", dimensionTable.TableName);

            // Passing true makes this unique constraint the table's primary key. primaryKey must
            // name one of the fields just added, and relations from EmitDSV use this column as
            // their parent.
            dimensionTable.Constraints.Add("FK_" + tableName, dimensionTable.Columns[primaryKey], true);
            // Adding the table by name lets EmitDSV later look it up through RemoteTable.
            dsv.Schema.Tables.Add(dimensionTable);

            return dimensionTable;
        }

        //
        // Specific measure  
        //
        private void EmitMeasure(CubeMeasureGroup measureGroup, Microsoft.AnalysisServices.MeasureGroup olapMeasureGroup, CubeMeasure measure)
        {
            // The measure ID is also its name and its source column name.
            Microsoft.AnalysisServices.Measure olapMeasure = olapMeasureGroup.Measures.Add(measure.ID);
            // Measure source columns must carry the measure's ID as their column name.
            olapMeasure.Source = new DataItem(measureGroup.GetTableName(), measure.ID);
            // Parsed from its name ignoring case, so "sum" gives Sum. An unknown name throws and
            // stops the whole cube build.
            olapMeasure.AggregateFunction = (Microsoft.AnalysisServices.AggregationFunction)Enum.Parse(typeof(Microsoft.AnalysisServices.AggregationFunction), measure.AggregationFunction, true);
            // The measure is always stored as Double, whatever the source type; only the source
            // binding below follows the SQL type.
            olapMeasure.DataType = Microsoft.AnalysisServices.MeasureDataType.Double;
            // For example, "int" maps to Integer and "decimal" to IUnknown.
            olapMeasure.Source.DataType = DetermineOleDbType(measure.Type);
        }

        //
        // Specific cube dimension
        //
        private void EmitCubeDimension(Cube cube, CubeMeasureGroup measureGroup, Microsoft.AnalysisServices.Cube olapCube, Microsoft.AnalysisServices.MeasureGroup olapMeasureGroup, CubeDimension cubeDim)
        {
            // Stays null when RefType matches none of the four branches below.
            Microsoft.AnalysisServices.MeasureGroupDimension md = null;

            // differentiate dimesion references
            if (cubeDim.RefType == CubeDimension.DimensionRefType.Regular)
            {
                //
                // collect keys for the dimension based on existing information in model.. 
                // 
                string faceDimName;
                // The fact-table column that holds this dimension's key.
                string keyAttributeId;
                // An alias lets one dimension appear in the cube under another name, and the alias
                // then also names the key column in the measure table.
                if (cubeDim.Alias != null && cubeDim.Alias.Length > 0)
                {
                    // ContainsName keeps a second measure group that uses the same alias from
                    // adding it again. The cube dimension gets the alias as ID and name and points
                    // at the database dimension cubeDim.ID.
                    if (!olapCube.Dimensions.ContainsName(cubeDim.Alias))
                        olapCube.Dimensions.Add(cubeDim.ID, cubeDim.Alias, cubeDim.Alias);
                    // The measure group links to the cube dimension by this ID.
                    faceDimName = cubeDim.Alias;
                    keyAttributeId = cubeDim.Alias;
                }
                else
                {
                    // Checked here too, so a dimension shared by several groups is added to the
                    // cube once.
                    if (!olapCube.Dimensions.ContainsName(cubeDim.ID))
                        olapCube.Dimensions.Add(cubeDim.ID);
                    // Without an alias, the cube dimension ID equals the database dimension ID.
                    faceDimName = cubeDim.ID;
                    // The fact column is expected to have the same name as the dimension's primary
                    // key.
                    keyAttributeId = Project.Dimensions[cubeDim.ID].GetPrimaryKey();
                }

                // The constructor argument is the ID of the cube dimension chosen above.
                md = new Microsoft.AnalysisServices.RegularMeasureGroupDimension(faceDimName);
                // The dimension's key attribute is the grain at which the fact rows join.
                Microsoft.AnalysisServices.MeasureGroupAttribute mga =
                    ((Microsoft.AnalysisServices.RegularMeasureGroupDimension)md).Attributes.Add(Project.Dimensions[cubeDim.ID].GetKeyAttribute());
                // Marks this attribute as the granularity of the measure group.
                mga.Type = MeasureGroupAttributeType.Granularity;
                // cube's measure table as key table!
                mga.KeyColumns.Add(measureGroup.GetTableName(), keyAttributeId);

            }
            else if (cubeDim.RefType == CubeDimension.DimensionRefType.ManyToMany)
            {
                // Reached through the bridge measure group named in the model, rather than through
                // a fact column.
                md = new Microsoft.AnalysisServices.ManyToManyMeasureGroupDimension(cubeDim.ID, cubeDim.BridgeMeasureGroup);
            }
            else if (cubeDim.RefType == CubeDimension.DimensionRefType.Indirect)
            {
                // Reached through another cube dimension, BridgeDimension, which must also be in
                // the cube.
                md = new Microsoft.AnalysisServices.ReferenceMeasureGroupDimension();
                // The ID of the cube dimension being linked.
                md.CubeDimensionID = cubeDim.ID;
                ((ReferenceMeasureGroupDimension)md).IntermediateCubeDimensionID = cubeDim.BridgeDimension;
            }
            else if (cubeDim.RefType == CubeDimension.DimensionRefType.Degenerate)
            {
                // The dimension is built from the fact table itself.
                md = new Microsoft.AnalysisServices.DegenerateMeasureGroupDimension(cubeDim.ID);
            }

            //
            // finally add it to the group
            //
            olapMeasureGroup.Dimensions.Add(md);
        }

        //
        // hierarchies
        //
        private void EmitHierarchy(Microsoft.AnalysisServices.Dimension olapDim, JaldeDor.InstantCube.Model.Hierarchy hierarchy, Dimension dimension)
        {
            //
            // standard attribute hierarchy
            //
            if (!hierarchy.IsParentChildHierarchy)
            {
                // The user hierarchy is named by the model's Description.
                Microsoft.AnalysisServices.Hierarchy olapHierarchy = olapDim.Hierarchies.Add(hierarchy.Description);

                // Attributes that form the new hierarchy
                foreach (string attID in hierarchy.Attributes)
                {
                    // "level" of attribute (as implemented in AS)
                    Microsoft.AnalysisServices.Level lev = olapHierarchy.Levels.Add(attID);
                    // Each level is bound to the dimension attribute with the same ID, so that
                    // attribute must already be emitted. Levels are added in list order, first on
                    // top.
                    lev.SourceAttributeID = attID;
                }
            }
            //
            // parent-child hierarchy
            //
            else
            {
                // A parent-child hierarchy becomes one extra attribute, with Description as both
                // its ID and name.
                Microsoft.AnalysisServices.DimensionAttribute keyAtt = olapDim.Attributes.Add(hierarchy.Description, hierarchy.Description);
                // Its key is the parent-key column of the dimension table.
                keyAtt.KeyColumns.Add(dimension.GetTableName(), hierarchy.GetParentKey());
                // A row becomes a root when its parent is blank, equal to itself or not found.
                keyAtt.RootMemberIf = RootIfValue.ParentIsBlankSelfOrMissing;
                // Parent usage is what turns this attribute into a parent-child hierarchy.
                keyAtt.Usage = AttributeUsage.Parent;
                // Non-leaf members show their own data as well as their children's totals.
                keyAtt.MembersWithData = MembersWithData.NonLeafDataVisible;
            }
        }

        //
        // Attribute (regular, aka "level")
        //
        private void EmitAttribute(Dimension dimension, Microsoft.AnalysisServices.Dimension olapDim, JaldeDor.InstantCube.Model.Attribute attribute)
        {
            // The attribute's ID is also its name; the key, name and value columns are each set
            // only when the model gives them.
            Microsoft.AnalysisServices.DimensionAttribute att = olapDim.Attributes.Add(attribute.ID, attribute.ID);
            if (attribute.Key != null)
                att.KeyColumns.Add(dimension.GetTableName(), attribute.Key.FieldName);
            if (attribute.Name != null)
                att.NameColumn = new DataItem(dimension.GetTableName(), attribute.Name.FieldName);
            if (attribute.Value != null)
                att.ValueColumn = new DataItem(dimension.GetTableName(), attribute.Value.FieldName);

            // On time dimensions, "day", "month" and "year" map to time types and any other name
            // to Regular.
            if (dimension is TimeDimension)
                att.Type = GetTimeAttributeType(attribute.ID);
            // Every model attribute is aggregatable, ordered by key and has an attribute
            // hierarchy; only visibility comes from the model.
            att.IsAggregatable = true;
            att.OrderBy = OrderBy.Key;
            att.AttributeHierarchyEnabled = true;
            att.AttributeHierarchyVisible = attribute.Visible;
            // This is needed to resolve aggregation on "semi-additive" measures
            if (dimension is TimeDimension)
            {
                // On a time dimension, "day" (ignoring case) becomes the key attribute, since time
                // dimensions get no surrogate key.
                if (attribute.ID.ToLower() == "day")
                    att.Usage = AttributeUsage.Key;
            }

            // related attributes
            foreach (string relAttID in attribute.RelatedRigidAttributes)
                att.AttributeRelationships.Add(relAttID).RelationshipType = Microsoft.AnalysisServices.RelationshipType.Rigid;
            // Relationships point to other attributes by ID, and rigid ones come before flexible
            // ones.
            foreach (string relAttID in attribute.RelatedFlexibleAttributes)
                att.AttributeRelationships.Add(relAttID).RelationshipType = Microsoft.AnalysisServices.RelationshipType.Flexible;

        }

        //
        // Surrogate Key attribute
        //
        private void EmitSurrogateKeyAttribute(Dimension dimension, Microsoft.AnalysisServices.Dimension olapDim)
        {
            // The primary key column name is also this attribute's ID and name, which
            // EmitCubeDimension relies on through GetKeyAttribute.
            Microsoft.AnalysisServices.DimensionAttribute att = olapDim.Attributes.Add(dimension.GetPrimaryKey(), dimension.GetPrimaryKey());
            // The key binding is always set; the display name is set only when the natural key
            // attribute has a name field.
            att.KeyColumns.Add(dimension.GetTableName(), dimension.GetPrimaryKey());
            //
            // what should be displayed as the (possibly localized) string for this attribute is actually the rest of the natural key...
            //
            if (dimension.GetNaturalKeyAttribute() != null && dimension.GetNaturalKeyAttribute().Name != null)
                att.NameColumn = new DataItem(dimension.GetTableName(), dimension.GetNaturalKeyAttribute().Name.FieldName);
            // Like the model attributes, it is aggregatable and ordered by key.
            att.IsAggregatable = true;
            att.OrderBy = OrderBy.Key;
            att.AttributeHierarchyEnabled = true;
            // Kept hidden so clients browse the natural attributes instead.
            att.AttributeHierarchyVisible = false;
            // It is the dimension's key attribute, so other attributes relate to it.
            att.Usage = AttributeUsage.Key;
        }

        //
        // determine AS attribute type by known names 
        //
        private Microsoft.AnalysisServices.AttributeType GetTimeAttributeType(string id)
        {
            // Matching ignores case, so "Month" gives Months and "week" gives Regular.
            switch (id.ToLower())
            {
                case "day":
                    return AttributeType.Days;
                case "month":
                    return AttributeType.Months;
                case "year":
                    return AttributeType.Years;
                default:
                    return AttributeType.Regular;
            }
        }

        /// <summary>
        /// Takes the sql type and convert it to a .NET type
        /// </summary>
        /// <param name="sqlType"></param>
        /// <returns></returns>
        private Type DetermineType(string sqlType)
        {
            // Only the start of the SQL type is tested, so "nvarchar(50)" gives string and
            // "datetime" gives DateTime. "bigint" and "smallint" do not start with "int", so they
            // reach their own branches; "tinyint" and "decimal" give object.
            if (sqlType.StartsWith("varchar") || sqlType.StartsWith("nvarchar"))
                return typeof(string);
            else if (sqlType.StartsWith("numeric"))
                return typeof(Double);
            else if (sqlType.StartsWith("date"))
                return typeof(DateTime);
            else if (sqlType.StartsWith("int"))
                return typeof(int);
            else if (sqlType.StartsWith("bigint"))
                return typeof(long);
            else if (sqlType.StartsWith("smallint"))
                return typeof(short);
            else
                return typeof(object);
        }

        /// <summary>
        /// Takes the sql type and convert it to an OLEDB type
        /// </summary>
        private OleDbType DetermineOleDbType(string sqlType)
        {
            // Same prefix tests as DetermineType, plus tinyint, which maps to TinyInt. For
            // example, "varchar(10)" gives VarChar and "bit" gives IUnknown.
            if (sqlType.StartsWith("varchar") || sqlType.StartsWith("nvarchar"))
                return OleDbType.VarChar;
            else if (sqlType.StartsWith("numeric"))
                return OleDbType.Double;
            else if (sqlType.StartsWith("date"))
                return OleDbType.Date;
            else if (sqlType.StartsWith("int"))
                return OleDbType.Integer;
            else if (sqlType.StartsWith("bigint"))
                return OleDbType.BigInt;
            else if (sqlType.StartsWith("smallint"))
                return OleDbType.SmallInt;
            else if (sqlType.StartsWith("tinyint"))
                return OleDbType.TinyInt;
            else
                return OleDbType.IUnknown;
        }
        #region IDisposable Members

        /// <summary>
        /// Closes the connection opened in the constructor.
        /// </summary>
        public void Dispose()
        {
            server.Disconnect();
        }

        #endregion
    }
}
