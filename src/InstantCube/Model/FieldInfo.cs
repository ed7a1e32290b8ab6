/*
 * A column of a dimension or fact table, and a foreign key from a fact table's column to a
 * dimension table's primary key, as the emitters write them into SQL and the data source view.
 */
namespace JaldeDor.InstantCube.Model
{
    public class FieldInfo
    {
        public string ID { get; set; }
        public string Type { get; set; }
        public string Options { get; set; }

        public FieldInfo(string id, string type, string options)
        {
            ID = id;
            Type = type;
            Options = options;
        }
    }

    public class ForeignKey
    {
        public string ID { get; set; }
        public string LocalField { get; set; }
        public string RemoteTable { get; set; }
        public string RemoteField { get; set; }

        public ForeignKey(string id, string localField, string remoteTable, string remoteField)
        {
            ID = id;
            LocalField = localField;
            RemoteTable = remoteTable;
            RemoteField = remoteField;
        }
    }
}
