/*
 * Stand-in for Microsoft.AnalysisServices, which no package registry serves, and for the Analysis
 * Services server behind it, which can't be had here. It holds only the classes, members and enums
 * that SSASEmitter calls. Server.Connect attaches to an in-process server named by the connection
 * string, so every Server connected with the same string sees the same databases. Collections add,
 * find by name and remove; Database.Drop removes the database from its server; each Update prints
 * one line naming the kind of object and its name, and sends nothing anywhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace Microsoft.AnalysisServices
{
    /// <summary>
    /// Only the members that the program reaches are declared here. The real library's enums have
    /// more: StorageMode also has Rolap and Holap, and DimensionType and AggregationFunction have
    /// many more values.
    /// </summary>
    public enum UpdateOptions { Default, ExpandFull }
    public enum DimensionType { Regular, Time }
    public enum StorageMode { Molap }
    public enum AggregationFunction { Sum, Count, Min, Max, DistinctCount, None }
    public enum MeasureDataType { Inherited, Double }
    public enum ActionType { Url, Html, Statement, DataSet, Rowset, CommandLine, Report, DrillThrough }
    public enum ActionTargetType { Cube, Cells, Set, Hierarchy, Level, DimensionMembers, HierarchyMembers, LevelMembers, AttributeMembers }
    public enum MeasureGroupAttributeType { Granularity }
    public enum RootIfValue { ParentIsBlankSelfOrMissing }
    public enum AttributeUsage { Regular, Key, Parent }
    public enum MembersWithData { NonLeafDataVisible }
    public enum OrderBy { Key }
    public enum AttributeType { Regular, Days, Months, Years }
    public enum RelationshipType { Rigid, Flexible }

    public class NamedComponent
    {
        public string Name { get; set; }
        public string ID { get; set; }
        internal IList Owner { get; set; }

        /// <summary>
        /// In the real library only major objects such as Database, Dimension and Cube have Update,
        /// and it sends the object to the server. Here every named component has it, including
        /// levels and attributes, and it only prints.
        /// </summary>
        public void Update()
        {
            Console.WriteLine("Update {0} {1}", GetType().Name, Name);
        }

        /// <summary>
        /// The options are ignored here. In the real library, ExpandFull also sends the object's
        /// child objects along with it.
        /// </summary>
        public void Update(UpdateOptions options)
        {
            Update();
        }
    }

    public class NamedCollection<T> : List<T> where T : NamedComponent
    {
        public T this[string name]
        {
            get { return Find(item => item.Name == name); }
        }

        public bool ContainsName(string name)
        {
            return Exists(item => item.Name == name);
        }

        public void Remove(string name)
        {
            RemoveAll(item => item.Name == name);
        }
    }

    public class ComponentCollection<T> : NamedCollection<T> where T : NamedComponent, new()
    {
        public T Add(string name)
        {
            return Add(name, name);
        }

        public T Add(string name, string id)
        {
            T item = new T { Name = name, ID = id, Owner = this };
            Add(item);
            return item;
        }
    }

    public class Server : NamedComponent
    {
        private static readonly Dictionary<string, ComponentCollection<Database>> servers = new Dictionary<string, ComponentCollection<Database>>();

        public ComponentCollection<Database> Databases { get; private set; }

        public void Connect(string connectionString)
        {
            if (!servers.ContainsKey(connectionString))
                servers.Add(connectionString, new ComponentCollection<Database>());
            Name = connectionString;
            Databases = servers[connectionString];
        }

        public void Disconnect()
        {
            Databases = null;
        }
    }

    public class Database : NamedComponent
    {
        public NamedCollection<RelationalDataSource> DataSources { get; } = new NamedCollection<RelationalDataSource>();
        public NamedCollection<DataSourceView> DataSourceViews { get; } = new NamedCollection<DataSourceView>();
        public NamedCollection<Dimension> Dimensions { get; } = new NamedCollection<Dimension>();
        public ComponentCollection<Cube> Cubes { get; } = new ComponentCollection<Cube>();

        public void Drop()
        {
            Owner.Remove(this);
        }
    }

    public class RelationalDataSource : NamedComponent
    {
        public string ConnectionString { get; set; }

        public RelationalDataSource(string name, string id)
        {
            Name = name;
            ID = id;
        }
    }

    public class DataSourceView : NamedComponent
    {
        public DataSet Schema { get; set; }
        public string DataSourceID { get; set; }

        public DataSourceView(string name)
        {
            Name = name;
            ID = name;
        }
    }

    public class DataSourceViewBinding
    {
        public string DataSourceViewID { get; set; }

        public DataSourceViewBinding(string dataSourceViewId)
        {
            DataSourceViewID = dataSourceViewId;
        }
    }

    public class DataItem
    {
        public string TableID { get; set; }
        public string ColumnID { get; set; }
        public OleDbType DataType { get; set; }

        public DataItem(string tableId, string columnId)
        {
            TableID = tableId;
            ColumnID = columnId;
        }
    }

    public class DataItemCollection : List<DataItem>
    {
        public DataItem Add(string tableId, string columnId)
        {
            DataItem item = new DataItem(tableId, columnId);
            Add(item);
            return item;
        }
    }

    public class Dimension : NamedComponent
    {
        public string Description { get; set; }
        public DataSourceViewBinding Source { get; set; }
        public DimensionType Type { get; set; }
        public ComponentCollection<DimensionAttribute> Attributes { get; } = new ComponentCollection<DimensionAttribute>();
        public ComponentCollection<Hierarchy> Hierarchies { get; } = new ComponentCollection<Hierarchy>();

        public Dimension(string name)
        {
            Name = name;
            ID = name;
        }
    }

    public class DimensionAttribute : NamedComponent
    {
        public DataItemCollection KeyColumns { get; } = new DataItemCollection();
        public DataItem NameColumn { get; set; }
        public DataItem ValueColumn { get; set; }
        public AttributeType Type { get; set; }
        public bool IsAggregatable { get; set; }
        public OrderBy OrderBy { get; set; }
        public bool AttributeHierarchyEnabled { get; set; }
        public bool AttributeHierarchyVisible { get; set; }
        public AttributeUsage Usage { get; set; }
        public RootIfValue RootMemberIf { get; set; }
        public MembersWithData MembersWithData { get; set; }
        public ComponentCollection<AttributeRelationship> AttributeRelationships { get; } = new ComponentCollection<AttributeRelationship>();
    }

    public class AttributeRelationship : NamedComponent
    {
        public RelationshipType RelationshipType { get; set; }
    }

    public class Hierarchy : NamedComponent
    {
        public ComponentCollection<Level> Levels { get; } = new ComponentCollection<Level>();
    }

    public class Level : NamedComponent
    {
        public string SourceAttributeID { get; set; }
    }

    public class Cube : NamedComponent
    {
        public DataSourceViewBinding Source { get; set; }
        public StorageMode StorageMode { get; set; }
        public string DefaultMeasure { get; set; }
        public ComponentCollection<MeasureGroup> MeasureGroups { get; } = new ComponentCollection<MeasureGroup>();
        public CubeDimensionCollection Dimensions { get; } = new CubeDimensionCollection();
        public ComponentCollection<MdxScript> MdxScripts { get; } = new ComponentCollection<MdxScript>();
        public NamedCollection<StandardAction> Actions { get; } = new NamedCollection<StandardAction>();
        public NamedCollection<Kpi> Kpis { get; } = new NamedCollection<Kpi>();
    }

    public class CubeDimension : NamedComponent
    {
        public string DimensionID { get; set; }
    }

    public class CubeDimensionCollection : ComponentCollection<CubeDimension>
    {
        public new CubeDimension Add(string dimensionId)
        {
            return Add(dimensionId, dimensionId, dimensionId);
        }

        public CubeDimension Add(string dimensionId, string name, string id)
        {
            CubeDimension cubeDimension = base.Add(name, id);
            cubeDimension.DimensionID = dimensionId;
            return cubeDimension;
        }
    }

    public class MdxScript : NamedComponent
    {
        public List<Command> Commands { get; } = new List<Command>();
    }

    public class Command
    {
        public string Text { get; set; }

        public Command(string text)
        {
            Text = text;
        }
    }

    public class StandardAction : NamedComponent
    {
        public string Caption { get; set; }
        public string Expression { get; set; }
        public string Condition { get; set; }
        public string Target { get; set; }
        public ActionTargetType TargetType { get; set; }
        public ActionType Type { get; set; }

        public StandardAction(string id, string name)
        {
            ID = id;
            Name = name;
        }
    }

    public class Kpi : NamedComponent
    {
        public string Value { get; set; }
        public string Goal { get; set; }
        public string Status { get; set; }
        public string Trend { get; set; }

        public Kpi(string name, string id)
        {
            Name = name;
            ID = id;
        }
    }

    public class MeasureGroup : NamedComponent
    {
        public ComponentCollection<Partition> Partitions { get; } = new ComponentCollection<Partition>();
        public ComponentCollection<Measure> Measures { get; } = new ComponentCollection<Measure>();
        public List<MeasureGroupDimension> Dimensions { get; } = new List<MeasureGroupDimension>();
    }

    public class Partition : NamedComponent
    {
        public StorageMode StorageMode { get; set; }
    }

    public class Measure : NamedComponent
    {
        public DataItem Source { get; set; }
        public AggregationFunction AggregateFunction { get; set; }
        public MeasureDataType DataType { get; set; }
    }

    public abstract class MeasureGroupDimension
    {
        public string CubeDimensionID { get; set; }
    }

    public class RegularMeasureGroupDimension : MeasureGroupDimension
    {
        public ComponentCollection<MeasureGroupAttribute> Attributes { get; } = new ComponentCollection<MeasureGroupAttribute>();

        public RegularMeasureGroupDimension(string cubeDimensionId)
        {
            CubeDimensionID = cubeDimensionId;
        }
    }

    public class MeasureGroupAttribute : NamedComponent
    {
        public MeasureGroupAttributeType Type { get; set; }
        public DataItemCollection KeyColumns { get; } = new DataItemCollection();
    }

    public class ManyToManyMeasureGroupDimension : MeasureGroupDimension
    {
        public string MeasureGroupID { get; set; }

        public ManyToManyMeasureGroupDimension(string cubeDimensionId, string measureGroupId)
        {
            CubeDimensionID = cubeDimensionId;
            MeasureGroupID = measureGroupId;
        }
    }

    public class ReferenceMeasureGroupDimension : MeasureGroupDimension
    {
        public string IntermediateCubeDimensionID { get; set; }
    }

    public class DegenerateMeasureGroupDimension : MeasureGroupDimension
    {
        public DegenerateMeasureGroupDimension(string cubeDimensionId)
        {
            CubeDimensionID = cubeDimensionId;
        }
    }
}
