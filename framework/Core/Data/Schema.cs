using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using Npgsql;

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
        /// <summary>Empty until SchemaTable.LoadSearchDisplayStrings.</summary>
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
            return FindCommonId(commonId) != null;
        }

        /// <summary>The column of a CommonID, or null.</summary>
        internal SchemaColumn FindCommonId(string commonId)
        {
            return m_byName.Values.Cast<SchemaColumn>().FirstOrDefault(
                c => string.Equals(c.CommonID, commonId, StringComparison.OrdinalIgnoreCase));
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

        /// <summary>
        /// Fills the empty display titles of the columns from the data dictionary.
        /// </summary>
        public Result LoadSearchDisplayStrings(string providerName)
        {
            foreach (object[] row in ServerApplication.QueryDictionary(new CDBProvider(providerName),
                "SELECT c.physical_name, c.display_title FROM dd_column c JOIN dd_table t ON t.table_key = c.table_key "
                + "WHERE t.product_family = @p0 AND t.common_id = @p1", ProductFamily, CommonID))
            {
                SchemaColumn column = Columns.GetByName((string)row[0]);
                if (column != null && string.IsNullOrEmpty(column.DisplayTitle))
                    column.DisplayTitle = row[1] as string;
            }
            return Result.Success;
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

        internal SchemaTable Find(string commonId)
        {
            return m_tables.Find(t => string.Equals(t.CommonID, commonId, StringComparison.OrdinalIgnoreCase));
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
        private readonly SchemaLoader m_loader;

        internal CDBSchema(SchemaLoader loader)
        {
            m_loader = loader;
        }

        public TablePool Tables { get { return m_tables; } }

        /// <summary>
        /// The table of a path "Table.Relation.…": a table of the schema, then the table each
        /// foreign-key column refers to.
        /// </summary>
        public Result GetTableByQualifiedPath(string path, ref SchemaTable table)
        {
            string[] parts = path.Split('.');
            table = m_tables.Find(parts[0]);
            for (int i = 1; i < parts.Length && table != null; i++)
                table = m_loader.GetReferencedTable(table.Columns.FindCommonId(parts[i]));
            return table != null ? Result.Success : SchemaLoader.Unknown(path);
        }
    }

    /// <summary>
    /// Reads the data dictionary; the tables it read are kept for the life of the application.
    /// A family may be given owner-qualified ("Welririx.Resources"): its last part counts.
    /// </summary>
    public class SchemaLoader
    {
        private static readonly Dictionary<string, SchemaTable> s_tables = new Dictionary<string, SchemaTable>();
        private readonly CDBProvider m_provider;

        internal SchemaLoader(CDBProvider provider)
        {
            m_provider = provider;
        }

        /// <summary>
        /// The tables of the family whose CommonID is commonId, or the first part of a path.
        /// </summary>
        public Result GenerateSchemaByCommonID(string productFamily, string commonId, ref CDBSchema schema)
        {
            schema = new CDBSchema(this);
            SchemaTable table;
            if (GetTableInfo(productFamily, commonId.Split('.')[0], out table).IsSuccess)
                schema.Tables.Add(table);
            return Result.Success;
        }

        public Result GetProductFamilyOwner(string productFamily, ref string owner)
        {
            List<object[]> rows = ServerApplication.QueryDictionary(m_provider,
                "SELECT owner FROM dd_product_family WHERE name = @p0", FamilyOf(productFamily));
            if (rows.Count == 0)
                return Unknown(productFamily);
            owner = (string)rows[0][0];
            return Result.Success;
        }

        /// <summary>
        /// The table tableTail of the family tableHead.
        /// </summary>
        public Result GetTableInfo(string tableHead, string tableTail, out SchemaTable table)
        {
            string family = FamilyOf(tableHead);
            string key = m_provider.Name + ":" + family + "." + tableTail;
            lock (s_tables)
                if (s_tables.TryGetValue(key, out table))
                    return Result.Success;

            List<object[]> rows = ServerApplication.QueryDictionary(m_provider,
                "SELECT t.physical_name, t.table_type, c.physical_name, c.common_id, c.db_type, c.data_type, c.length, "
                + "c.key_kind, c.fkey, c.fkey_common_id, c.use_search_order, c.show_search_order, c.check_constraint "
                + "FROM dd_table t JOIN dd_column c ON c.table_key = t.table_key "
                + "WHERE t.product_family = @p0 AND t.common_id = @p1 ORDER BY c.physical_name", family, tableTail);
            if (rows.Count == 0)
                return Unknown(family + "." + tableTail);

            table = new SchemaTable
            {
                Name = (string)rows[0][0],
                CommonID = tableTail,
                ProductFamily = family,
                TableType = (string)rows[0][1] == "CODE" ? TableType.CodeDef : TableType.Data
            };
            foreach (object[] row in rows)
            {
                SchemaColumn column = new SchemaColumn
                {
                    Name = (string)row[2],
                    CommonID = (string)row[3],
                    DbType = (DbType)Enum.Parse(typeof(DbType), (string)row[4], true),
                    DataType = (string)row[5],
                    Length = (int)row[6],
                    Key = row[7] as string,
                    FKey = row[8] as string,
                    FKeyAsCommonID = row[9] as string,
                    UseSearchOrder = (int)row[10],
                    ShowSearchOrder = (int)row[11],
                    CheckConstraint = row[12] as string
                };
                table.Columns.Add(column);
                if (column.Key == "PRIMARY")
                    table.PrimaryKeyColl.Add(column.Name);
            }
            lock (s_tables)
                s_tables[key] = table;
            return Result.Success;
        }

        /// <summary>The table a foreign-key column refers to; null for no column or no foreign key.</summary>
        internal SchemaTable GetReferencedTable(SchemaColumn column)
        {
            SchemaTable table = null;
            if (column != null && !string.IsNullOrEmpty(column.FKeyAsCommonID))
            {
                int dot = column.FKeyAsCommonID.LastIndexOf('.');
                GetTableInfo(column.FKeyAsCommonID.Substring(0, dot), column.FKeyAsCommonID.Substring(dot + 1), out table);
            }
            return table;
        }

        /// <summary>The family less its owner: the part after the last dot.</summary>
        internal static string FamilyOf(string family)
        {
            return family == null ? null : family.Substring(family.LastIndexOf('.') + 1);
        }

        internal static Result Unknown(string name)
        {
            return new Result(32100, ResultSeverity.Error, "The data dictionary has no " + name);
        }
    }

    /// <summary>
    /// The database of the application: the connection string of that name in the configuration.
    /// </summary>
    public class CDBProvider
    {
        private readonly string m_connectionString;

        /// <summary>The database "Welririx".</summary>
        public CDBProvider()
            : this("Welririx")
        {
        }

        internal CDBProvider(string name)
        {
            Name = name;
            m_connectionString = ConfigurationManager.ConnectionStrings[name].ConnectionString;
        }

        public string Name { get; private set; }

        public SchemaLoader GetSchemaLoader()
        {
            return new SchemaLoader(this);
        }

        internal NpgsqlConnection OpenConnection()
        {
            NpgsqlConnection connection = new NpgsqlConnection(m_connectionString);
            connection.Open();
            return connection;
        }
    }
}
