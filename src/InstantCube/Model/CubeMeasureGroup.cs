/*
 * Reads one measure group of a cube: its measures, the cube dimensions it is related to, and its
 * optional sample data. Its fact table is named by the FactPrefix and its ID. The table holds a
 * surrogate primary key numbered by the database, a column per measure, then a column per cube
 * dimension, named by the cube dimension's alias or else by the dimension's primary key and typed
 * like that key, with a foreign key to the dimension's table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace JaldeDor.InstantCube.Model
{
    public class CubeMeasureGroup
    {
        private Project project;
        public string ID { get; set; }
        public CubeMeasures Measures { get; set; }
        public CubeDimensions Dimensions { get; set; }
        public CubeSampleData SampleData { get; set; }

        public CubeMeasureGroup(XElement srcNode, Project project)
        {
            try
            {
                this.project = project;
                ID = srcNode.Attribute("id").Value;
                Measures = new CubeMeasures(srcNode.Element("measures"));
                Dimensions = new CubeDimensions(srcNode.Element("dimensions"));

                XElement sampleDataNode = srcNode.Element("sampleData");
                SampleData = sampleDataNode != null ? new CubeSampleData(sampleDataNode) : null;
            }
            catch (ModelErrorException ex)
            {
                throw new ModelErrorException(this, ex);
            }
            catch (Exception ex)
            {
                throw new ModelErrorException(this, ex.Message);
            }
        }

        public string GetTableName()
        {
            return project.Namings.FactPrefix + ID;
        }

        public string GetPrimaryKey()
        {
            return ID + project.Namings.SurrogateKeySuffix;
        }

        public IEnumerable<FieldInfo> GetFields()
        {
            var fields = new List<FieldInfo>();
            fields.Add(new FieldInfo(GetPrimaryKey(), project.DefaultTypes.SurrogateKey, "IDENTITY(1,1) NOT NULL"));
            fields.AddRange(Measures.Select(measure => new FieldInfo(measure.ID, measure.Type, null)));

            foreach (CubeDimension cubeDimension in Dimensions)
            {
                Dimension dimension = project.Dimensions[cubeDimension.ID];
                string keyType = dimension.GetFields().First(field => field.ID == dimension.GetPrimaryKey()).Type;
                fields.Add(new FieldInfo(GetDimensionField(cubeDimension), keyType, null));
            }

            return fields;
        }

        public IEnumerable<string> GetWriteableFields()
        {
            // Every column but the surrogate key: the measures, then the cube dimensions.
            return GetFields().Skip(1).Select(field => field.ID);
        }

        public IEnumerable<ForeignKey> GetForeignKeys()
        {
            foreach (CubeDimension cubeDimension in Dimensions)
            {
                Dimension dimension = project.Dimensions[cubeDimension.ID];
                string localField = GetDimensionField(cubeDimension);
                yield return new ForeignKey("FK_" + GetTableName() + "_" + localField, localField,
                    dimension.GetTableName(), dimension.GetPrimaryKey());
            }
        }

        private string GetDimensionField(CubeDimension cubeDimension)
        {
            if (!string.IsNullOrEmpty(cubeDimension.Alias))
                return cubeDimension.Alias;
            else
                return project.Dimensions[cubeDimension.ID].GetPrimaryKey();
        }

        public override string ToString()
        {
            if (ID != null)
                return string.Format("CubeMeasureGroup({0})", ID);
            else
                return "CubeMeasureGroup";
        }
    }
}
