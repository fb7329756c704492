using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Npgsql;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    /// <summary>
    /// The component of any table of the data dictionary: one row, its properties addressed by
    /// CommonID, also along foreign keys to the related rows.
    /// </summary>
    public class TableComponent : IComponent
    {
        private readonly SchemaTable m_table;
        private readonly Dictionary<string, SchemaColumn> m_columns = new Dictionary<string, SchemaColumn>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The values loaded or set, by physical column name.</summary>
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        /// <summary>The columns set since the last load: what Load looks for.</summary>
        private readonly HashSet<string> m_set = new HashSet<string>();
        private readonly Dictionary<string, TableComponent> m_related = new Dictionary<string, TableComponent>();
        private NpgsqlConnection m_connection;
        private NpgsqlTransaction m_transaction;

        internal TableComponent(string moniker, SchemaTable table, CDBProvider provider)
        {
            MonikerName = moniker;
            Provider = provider;
            m_table = table;
            IDictionaryEnumerator columns = table.Columns.GetNameEnumerator();
            while (columns.MoveNext())
            {
                SchemaColumn column = (SchemaColumn)columns.Value;
                m_columns[column.CommonID] = column;
            }
        }

        /// <summary>The component of the table "Owner.Family.CommonID", or null when the dictionary has none.</summary>
        internal static TableComponent Create(string moniker, CDBProvider provider)
        {
            SchemaTable table;
            return provider.GetSchemaLoader().GetTableInfo(Moniker.GetFamilyName(moniker), Moniker.GetCompName(moniker), out table).IsSuccess
                ? new TableComponent(moniker, table, provider) : null;
        }

        internal CDBProvider Provider { get; private set; }

        public string MonikerName { get; private set; }

        public object PrimaryKey
        {
            get { return Value(KeyColumn); }
            set { m_values[KeyColumn.Name] = ToColumnType(KeyColumn, value); }
        }

        public SchemaTable GetTheSchemaTable()
        {
            return m_table;
        }

        /// <summary>
        /// A column's value (a Y/N column as a bool), or the related component of a foreign key
        /// loaded with the row the key refers to.
        /// </summary>
        public object GetProperty(string bind)
        {
            string rest;
            SchemaColumn column = Resolve(bind, out rest);
            if (column == null) return null;
            if (string.IsNullOrEmpty(column.FKeyAsCommonID))
                return IsYesNo(column) ? (object)"Y".Equals(Value(column)) : Value(column);
            TableComponent related = Related(column);
            object key = Value(column);
            if (key == null)
                related.Clear();
            else if (!key.Equals(related.PrimaryKey))
            {
                related.PrimaryKey = key;
                related.LoadByKey();
            }
            return rest == null ? related : related.GetProperty(rest);
        }

        /// <summary>
        /// Sets a column; on a path through a foreign key, sets the key to the related row that
        /// has the value (NoDataFound and no key when none has).
        /// </summary>
        public Result SetProperty(string bind, object value)
        {
            string rest;
            SchemaColumn column = Resolve(bind, out rest);
            if (column == null) return new Result(6010, ResultSeverity.Error, "No property " + bind + " in " + MonikerName);
            if (rest == null)
            {
                m_values[column.Name] = ToColumnType(column, value);
                m_set.Add(column.Name);
                return Result.Success;
            }
            TableComponent related = Related(column);
            related.Clear();
            Result res = related.SetProperty(rest, value);
            if (res.HasFailed) return res;
            res = related.Load();
            if (res.IsSuccess)
                SetProperty(column.CommonID, res.IsNoDataFound ? null : related.PrimaryKey);
            return res;
        }

        /// <summary>Loads the first row that has the values set since the last load (by key when none were set).</summary>
        public Result Load()
        {
            return Select(m_set.Count > 0 ? m_set.ToList() : KeyNames);
        }

        public Result LoadByKey()
        {
            return Select(KeyNames);
        }

        /// <summary>Fails when no row has the values set since the last load.</summary>
        public Result CheckInDatabase()
        {
            Result res = Load();
            return res.IsNoDataFound ? new Result(6011, ResultSeverity.Error, "No such row in " + MonikerName) : res;
        }

        public Result Clear()
        {
            m_values.Clear();
            m_set.Clear();
            return Result.Success;
        }

        public Result Add()
        {
            List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
            List<string> names = m_values.Keys.ToList();
            return NonQuery("INSERT INTO " + m_table.Name + " (" + string.Join(", ", names) + ") VALUES ("
                + string.Join(", ", names.Select(name => Parameter(name, parameters))) + ")", parameters);
        }

        public Result Update()
        {
            List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
            string sets = string.Join(", ", m_values.Keys.Except(KeyNames).Select(name => name + " = " + Parameter(name, parameters)));
            return NonQuery("UPDATE " + m_table.Name + " SET " + sets + Where(KeyNames, parameters), parameters);
        }

        /// <summary>Deletes the row of the key; a row still referenced answers code 6012.</summary>
        public Result Delete()
        {
            List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
            return NonQuery("DELETE FROM " + m_table.Name + Where(KeyNames, parameters), parameters);
        }

        public Result BeginTransaction()
        {
            m_connection = Provider.OpenConnection();
            m_transaction = m_connection.BeginTransaction();
            return Result.Success;
        }

        public Result CommitTransaction()
        {
            if (m_transaction != null) m_transaction.Commit();
            return EndTransaction();
        }

        public Result RollBackTransaction()
        {
            if (m_transaction != null) m_transaction.Rollback();
            return EndTransaction();
        }

        private Result EndTransaction()
        {
            if (m_connection != null) m_connection.Dispose();
            m_connection = null;
            m_transaction = null;
            return Result.Success;
        }

        private SchemaColumn KeyColumn { get { return m_table.Columns.GetByName((string)m_table.PrimaryKeyColl[0]); } }

        private List<string> KeyNames { get { return m_table.PrimaryKeyColl.Cast<string>().ToList(); } }

        private object Value(SchemaColumn column)
        {
            object value;
            return m_values.TryGetValue(column.Name, out value) ? value : null;
        }

        /// <summary>The column of a bind's first part (the component's own CommonID in front dropped) and the rest of the path.</summary>
        private SchemaColumn Resolve(string bind, out string rest)
        {
            string[] parts = bind.Split(new[] { '.' }, 2);
            SchemaColumn column;
            if (!m_columns.TryGetValue(parts[0], out column) && parts.Length == 2
                && string.Equals(parts[0], m_table.CommonID, StringComparison.OrdinalIgnoreCase))
                return Resolve(parts[1], out rest);
            rest = parts.Length == 2 ? parts[1] : null;
            return column;
        }

        /// <summary>The component of the table a foreign key refers to.</summary>
        private TableComponent Related(SchemaColumn foreignKey)
        {
            TableComponent related;
            if (!m_related.TryGetValue(foreignKey.Name, out related))
            {
                string owner = null;
                Provider.GetSchemaLoader().GetProductFamilyOwner(Moniker.GetFamilyName(foreignKey.FKeyAsCommonID), ref owner);
                m_related[foreignKey.Name] = related = Create(owner + "." + foreignKey.FKeyAsCommonID, Provider);
            }
            return related;
        }

        private static bool IsYesNo(SchemaColumn column)
        {
            return column.HasCheckConstraint && column.CheckConstraint.Contains("IN ('Y', 'N')");
        }

        /// <summary>A value as the column stores it: bool as Y/N, text converted to the column's type, empty as null.</summary>
        private static object ToColumnType(SchemaColumn column, object value)
        {
            if (value is bool) return (bool)value ? "Y" : "N";
            Type type = column.DbType == DbType.Int32 ? typeof(int) : column.DbType == DbType.Decimal ? typeof(decimal)
                : column.DbType == DbType.Date || column.DbType == DbType.DateTime ? typeof(DateTime) : typeof(string);
            if (value == null || value is DBNull || type != typeof(string) && value.ToString().Length == 0) return null;
            return Convert.ChangeType(value, type);
        }

        private string Parameter(string name, List<NpgsqlParameter> parameters)
        {
            SchemaColumn column = m_table.Columns.GetByName(name);
            parameters.Add(new NpgsqlParameter("p" + parameters.Count, column.DbType) { Value = Value(column) ?? DBNull.Value });
            return "@p" + (parameters.Count - 1);
        }

        private string Where(IEnumerable<string> names, List<NpgsqlParameter> parameters)
        {
            return " WHERE " + string.Join(" AND ", names.Select(name => name + " = " + Parameter(name, parameters)));
        }

        private Result Select(List<string> criteria)
        {
            List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
            List<string> names = m_columns.Values.Select(column => column.Name).ToList();
            string sql = "SELECT " + string.Join(", ", names) + " FROM " + m_table.Name + Where(criteria, parameters) + " LIMIT 1";
            return Execute(sql, parameters, command =>
            {
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read()) return Result.NoDataFound;
                    foreach (string name in names)
                        m_values[name] = reader[name] is DBNull ? null : reader[name];
                    m_set.Clear();
                    return Result.Success;
                }
            });
        }

        private Result NonQuery(string sql, List<NpgsqlParameter> parameters)
        {
            return Execute(sql, parameters, command => command.ExecuteNonQuery() > 0 ? Result.Success : Result.NoDataFound);
        }

        /// <summary>Runs a command in the component's transaction, or on a connection of its own.</summary>
        private Result Execute(string sql, List<NpgsqlParameter> parameters, Func<NpgsqlCommand, Result> run)
        {
            NpgsqlConnection connection = m_connection ?? Provider.OpenConnection();
            try
            {
                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection, m_transaction))
                {
                    command.Parameters.AddRange(parameters.ToArray());
                    return run(command);
                }
            }
            catch (PostgresException ex)
            {
                return new Result(ex.SqlState == PostgresErrorCodes.ForeignKeyViolation ? 6012 : 6000, ResultSeverity.Error, ex.MessageText, ex);
            }
            finally
            {
                if (m_connection == null) connection.Dispose();
            }
        }
    }

    /// <summary>
    /// A component listing the components of its item moniker (dd_component_list); as a component
    /// it stands for its items' table.
    /// </summary>
    public class ComponentCollection : TableComponent, IComponentCollection
    {
        internal ComponentCollection(string moniker, TableComponent item)
            : base(moniker, item.GetTheSchemaTable(), item.Provider)
        {
            ChildListCompMoniker = item.MonikerName;
        }

        public string ChildListCompMoniker { get; private set; }
    }
}
