/*
 * Describes a table a behaviour offers for display: a title, a description, a returned field,
 * ordered column definitions and rows of values. Each table is tagged with the owner's instance id
 * and a tag string. The builder methods return this, so calls can be chained. AddDataRow reads an
 * object's properties into a case-insensitive dictionary. A second style object adds class values
 * under "<property>CLASS" keys, only for names the row also has.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace HuntercoinME.Behaviour.SDK.Model
{
    [Serializable()]
    public class DataGridConfiguration
    {
        public enum CellClass
        {
            YellowHunter,
            RedHunter,
            GreenHunter,
            BlueHunter
        }

        public class DataGridColumnDefinition
        {
            public string Name { get; private set; }
            public string Label { get; private set; }
            /// <summary>
            /// A null Width means no width was given.
            /// </summary>
            public int? Width { get; private set; }
            public bool Sortable { get; private set; }
            public bool HasClass { get; private set; }

            internal DataGridColumnDefinition(string name, string label, int? width, bool sortable, bool hasClass)
            {
                this.Name = name;
                this.Label = label;
                this.Width = width;
                this.Sortable = sortable;
                this.HasClass = hasClass;
            }
        }

        public List<DataGridColumnDefinition> Columns { get; private set; }

        public Guid BehaviourInstanceId { get; set; }
        public String Tag { get; private set; }
        public String Title { get; set; }
        public String Description { get; set; }
        public String ReturnedField { get; set; }
        public List<Dictionary<string, object>> Data { get; private set; }

        public DataGridConfiguration(BaseBehaviour owner, string tag)
        {
            this.BehaviourInstanceId = owner.InstanceId;
            this.Tag = tag;
            this.Columns = new List<DataGridColumnDefinition>();
            this.Data = new List<Dictionary<string, object>>();
        }


        public DataGridConfiguration SetTitle(string title)
        {
            this.Title = title;
            return this;
        }

        public DataGridConfiguration SetDescription(string description)
        {
            this.Description = description;
            return this;
        }

        public DataGridConfiguration SetReturnedField(string fieldName)
        {
            this.ReturnedField = fieldName;
            return this;
        }

        public DataGridConfiguration AddColumnDefinition(string name, string label, int? width = null, bool sortable = true, bool hasClass = false)
        {
            if (String.IsNullOrWhiteSpace(name)) throw new Exception("Invalid column name");

            // Column names are compared with ordinal, case-sensitive equality, so "Score" and
            // "score" can both be added.
            if (this.Columns.Exists(c => c.Name == name))
                throw new Exception(string.Format("Column {0} already exists", name));

            this.Columns.Add(new DataGridColumnDefinition(name, label, width, sortable, hasClass));

            return this;
        }

        public DataGridConfiguration AddDataRow(object dataRow, object dataStyle)
        {
            if (dataRow == null) throw new Exception("Every dataRow passed to AddDataRow must contains the properties defined using AddColumn");

            // Keys ignore case, so a row object with two properties whose names differ only in
            // case makes Add throw.
            var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            PropertyDescriptorCollection dataRowProperties = TypeDescriptor.GetProperties(dataRow);

            foreach (PropertyDescriptor prop in dataRowProperties)
            {
                // obtain the value of the specified property
                var val = prop.GetValue(dataRow);

                row.Add(prop.Name, val);
            }

            foreach (PropertyDescriptor dataStyleProperty in TypeDescriptor.GetProperties(dataStyle))
            {
                // Find is case-sensitive here, and style properties with no matching row property
                // are ignored. For example, row {Name, Score} with style {Score="RedHunter"} gives
                // the keys Name, Score and ScoreCLASS.
                if (dataRowProperties.Find(dataStyleProperty.Name, false) != null)
                {
                    var val = dataStyleProperty.GetValue(dataStyle);

                    // If the row already has a property whose name matches the generated key,
                    // ignoring case, Add throws.
                    row.Add(dataStyleProperty.Name + "CLASS", val);
                }
            }

            this.Data.Add(row);

            return this;
        }
    }
}
