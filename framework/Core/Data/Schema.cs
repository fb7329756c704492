using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Welririx.Core.Data
{
    /// <summary>
    /// The kind of a table in the data dictionary; the code-definition type has three spellings.
    /// </summary>
    public enum TableType
    {
        Data,
        CodeDef,
        Code = CodeDef,
        CODE_DEFINITION = CodeDef
    }

    /// <summary>
    /// A column of the data dictionary.
    /// </summary>
    public class SchemaColumn
    {
        public string Name { get; set; }
        public string CommonID { get; set; }
        public DbType DbType { get; set; }
        public string DataType { get; set; }
        public int Length { get; set; }
        /// <summary>"PRIMARY", "UNIQUE" or empty.</summary>
        public string Key { get; set; }
        /// <summary>The physical name of the referenced table, or empty.</summary>
        public string FKey { get; set; }
        /// <summary>The referenced table as "Family.CommonID", or empty.</summary>
        public string FKeyAsCommonID { get; set; }
        public int UseSearchOrder { get; set; }
        public int ShowSearchOrder { get; set; }
        public string DisplayTitle { get; set; }
        public string CheckConstraint { get; set; }
        public bool HasCheckConstraint { get { return !string.IsNullOrEmpty(CheckConstraint); } }
    }

    /// <summary>
    /// The columns of a table, by physical name.
    /// </summary>
    public class SchemaColumnCollection
    {
        private readonly Hashtable m_byName = new Hashtable(StringComparer.OrdinalIgnoreCase);

        public void Add(SchemaColumn column)
        {
            m_byName[column.Name] = column;
        }

        public IDictionaryEnumerator GetNameEnumerator()
        {
            return m_byName.GetEnumerator();
        }

        public SchemaColumn GetByName(string name)
        {
            return (SchemaColumn)m_byName[name];
        }

        public bool ContainsCommonId(string commonId)
        {
            foreach (SchemaColumn column in m_byName.Values)
                if (string.Equals(column.CommonID, commonId, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }
    }

    /// <summary>
    /// A table of the data dictionary.
    /// </summary>
    public class SchemaTable
    {
        private readonly SchemaColumnCollection m_columns = new SchemaColumnCollection();
        private readonly ArrayList m_primaryKey = new ArrayList();

        public string Name { get; set; }
        public string CommonID { get; set; }
        public string ProductFamily { get; set; }
        public TableType TableType { get; set; }
        public SchemaColumnCollection Columns { get { return m_columns; } }
        /// <summary>The physical names of the key columns.</summary>
        public IList PrimaryKeyColl { get { return m_primaryKey; } }

        public Result LoadSearchDisplayStrings(string providerName)
        {
            throw new NotImplementedException("[data]");
        }
    }

    /// <summary>
    /// The tables of a schema.
    /// </summary>
    public class TablePool
    {
        private readonly List<SchemaTable> m_tables = new List<SchemaTable>();

        public int Count { get { return m_tables.Count; } }

        public void Add(SchemaTable table)
        {
            m_tables.Add(table);
        }

        public PoolEnumerator GetEnumerator()
        {
            return new PoolEnumerator(m_tables);
        }
    }

    public class PoolEnumerator
    {
        private readonly IEnumerator<SchemaTable> m_inner;

        internal PoolEnumerator(IEnumerable<SchemaTable> tables)
        {
            m_inner = tables.GetEnumerator();
        }

        public bool MoveNext()
        {
            return m_inner.MoveNext();
        }

        public object Value { get { return m_inner.Current; } }
    }

    /// <summary>
    /// The tables the data dictionary gave for one request.
    /// </summary>
    public class CDBSchema
    {
        private readonly TablePool m_tables = new TablePool();

        public TablePool Tables { get { return m_tables; } }

        public Result GetTableByQualifiedPath(string path, ref SchemaTable table)
        {
            throw new NotImplementedException("[data]");
        }
    }

    /// <summary>
    /// Reads the data dictionary.
    /// </summary>
    public class SchemaLoader
    {
        public Result GenerateSchemaByCommonID(string productFamily, string commonId, ref CDBSchema schema)
        {
            throw new NotImplementedException("[data]");
        }

        public Result GetProductFamilyOwner(string productFamily, ref string owner)
        {
            throw new NotImplementedException("[data]");
        }

        public Result GetTableInfo(string tableHead, string tableTail, out SchemaTable table)
        {
            throw new NotImplementedException("[data]");
        }
    }

    /// <summary>
    /// The database of the application.
    /// </summary>
    public class CDBProvider
    {
        public string Name { get; set; }

        public SchemaLoader GetSchemaLoader()
        {
            throw new NotImplementedException("[data]");
        }
    }
}
