/*
 * Turns operatives that name columns by CommonID paths into one parameterized PostgreSQL SELECT
 * and runs it through Npgsql. Callers fill the table, relation, select, where and order-by lists.
 * Execute then resolves each bind with Column, which calls Join to add the tables of its path to
 * m_tables. It builds the FROM clause with From, which attaches primary relations and orders the
 * LEFT JOINs, and turns every value into an @p parameter with Parameter. Both adding operatives
 * and running a query grow the shared table list, and InitializeQuery clears it and every
 * operative list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Npgsql;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
    /// <summary>
    /// How the builder names the columns of where operatives.
    /// </summary>
    public class SqlDataSource
    {
        /// <summary>Qualifies every where column with its table alias; bare column names otherwise.</summary>
        public bool EnforceFullQualificationOnIDOperative { get; set; }
    }

    /// <summary>
    /// Builds a SELECT from operatives on CommonID paths and runs it with every value as a parameter.
    /// Each table of a path "Table.Relation.…" is LEFT JOINed once on the foreign key; a table added
    /// on its own joins its parent through a primary relation. The result columns are the select
    /// operatives in order (their binds as captions), then the order-by columns not selected and the
    /// key of the main table (the first no relation joins). A union query runs each union part with
    /// its own where operatives only.
    /// </summary>
    public class SqlBuilder
    {
        /// <summary>
        /// Where indexes this array by the numeric value of ComparisonOperator, so the entries must
        /// stay in the order of that enum's values.
        /// </summary>
        private static readonly string[] s_operators = { " = ", " LIKE ", " IN ", " > ", " >= ", " < ", " <= " };

        /// <summary>A table of the query: "Family.Path", its alias and how it joins its parent.</summary>
        private class QueryTable
        {
            /// <summary>
            /// The family part is normalized by SchemaLoader.FamilyOf, and keys are compared
            /// case-insensitively, so each path is joined at most once.
            /// </summary>
            public string Key;
            public SchemaTable Table;
            /// <summary>
            /// "t" followed by the table's index in m_tables, so t0 is the first table added and
            /// aliases never repeat.
            /// </summary>
            public string Alias;
            /// <summary>
            /// Null for a table added on its own until From attaches it through a primary relation;
            /// the first table still without a parent becomes the main table.
            /// </summary>
            public QueryTable Parent;
            /// <summary>
            /// The join condition text written after ON for this table.
            /// </summary>
            public string On;
            /// <summary>
            /// Set only from a primary relation's cardinality; a true value can switch on DISTINCT
            /// in Execute.
            /// </summary>
            public bool OneToMany;
        }

        /// <summary>
        /// A primary relation, kept as given by AddPrimaryRelation and checked only when From uses
        /// it.
        /// </summary>
        private class Relation
        {
            public string Child, Parent, ChildProperty, ParentProperty;
            public bool OneToMany;
        }

        private readonly CDBProvider m_provider;
        private readonly SchemaLoader m_loader;
        private readonly SqlDataSource m_dataSource = new SqlDataSource();
        /// <summary>
        /// Tables in the order they were added, which fixes their aliases; Join also appends here
        /// while a query runs.
        /// </summary>
        private List<QueryTable> m_tables;
        private List<Relation> m_relations;
        private DBOperativeCollection m_selects;
        private DBOperativeCollection m_wheres;
        private DBOperativeCollection m_orderBys;
        /// <summary>
        /// Each entry is one union part; m_unionTypes holds the type of the same index.
        /// </summary>
        private List<DBOperativeCollection> m_unionWheres;
        /// <summary>
        /// The type at index i joins part i to the parts before it, so the type of the first part
        /// is never read.
        /// </summary>
        private List<UnionType> m_unionTypes;

        public SqlBuilder(CDBProvider provider)
        {
            m_provider = provider;
            m_loader = provider.GetSchemaLoader();
            // Creates the collections so every list is usable before any caller starts a query.
            InitializeQuery();
        }

        public SqlDataSource DataSource { get { return m_dataSource; } }
        public DBOperativeCollection SelectOperatives { get { return m_selects; } }
        public DBOperativeCollection WhereOperatives { get { return m_wheres; } }
        public DBOperativeCollection OrderByOperatives { get { return m_orderBys; } }
        public IEnumerable<DBOperativeCollection> UnionWhereOperatives { get { return m_unionWheres; } }

        /// <summary>Starts an empty query.</summary>
        public void InitializeQuery()
        {
            m_tables = new List<QueryTable>();
            m_relations = new List<Relation>();
            m_selects = new DBOperativeCollection();
            m_wheres = new DBOperativeCollection();
            m_orderBys = new DBOperativeCollection();
            m_unionWheres = new List<DBOperativeCollection>();
            m_unionTypes = new List<UnionType>();
        }

        /// <summary>Adds the table "Table" or the tables of a path "Table.Relation.…".</summary>
        public Result AddTableToQuery(string family, string commonId)
        {
            // Join returns null for an unknown table or relation step. The tables of the path
            // before that step stay in the query.
            return Join(family, commonId) != null ? Result.Success : SchemaLoader.Unknown(family + "." + commonId);
        }

        public Result AddSelectColumn(string family, string bind)
        {
            IDOperativeByCommonID op = new IDOperativeByCommonID(family, bind);
            // Resolving the bind here also joins its tables; the operative is kept only when the
            // bind resolves.
            Result res = Check(op);
            if (res.IsSuccess)
                m_selects.Add(op);
            return res;
        }

        /// <summary>
        /// Joins the table childPCK ("Family.CommonID") to parentProperty when it is in the query,
        /// on its column childProperty equal to the parent's column parentKeyProperty.
        /// </summary>
        public Result AddPrimaryRelation(string childPCK, string parentProperty, string childProperty, string parentKeyProperty,
            CardinalityRelation cardinality)
        {
            // Nothing is checked here; From throws a ResultException when the columns are unknown.
            // When several relations name the same child, the first one added is used.
            m_relations.Add(new Relation
            {
                Child = childPCK,
                Parent = parentProperty,
                ChildProperty = childProperty,
                ParentProperty = parentKeyProperty,
                OneToMany = cardinality == CardinalityRelation.OneToMany
            });
            return Result.Success;
        }

        public void SetAllSelectColumns(DBOperativeCollection selects)
        {
            // The builder keeps its own collection, so later changes to the caller's collection do
            // not change the query.
            m_selects = Copy(selects);
        }

        public void AddSelectOperative(IDOperativeByCommonID op)
        {
            // Unlike AddSelectColumn this does not check the bind; an unknown bind surfaces as the
            // Result of the next Execute.
            m_selects.Add(op);
        }

        public void SetAllWhereOperatives(DBOperativeCollection wheres)
        {
            m_wheres = Copy(wheres);
        }

        public void AddWhereIDOperativeByCommonID(IDOperativeByCommonID op)
        {
            m_wheres.Add(op);
        }

        public void AddWhereNestOperative(IDOpNestCollection nest)
        {
            m_wheres.Add(nest);
        }

        public void AddWhereIDOperative(IDOperative op)
        {
            m_wheres.Add(op);
        }

        public void AddWhereOperative(string family, string qualifiedName, ComparisonOperator op, object value)
        {
            // The bind is resolved only when the query runs.
            m_wheres.Add(new IDOperativeByCommonID(family, qualifiedName, op, value));
        }

        /// <summary>Adds a union part, joined to the parts before it by UNION or UNION ALL.</summary>
        public void AddUnionWhereOperative(DBOperativeCollection wheres, UnionType type)
        {
            // A copy, so the second overload can add to this part without touching the caller's
            // collection.
            m_unionWheres.Add(Copy(wheres));
            m_unionTypes.Add(type);
        }

        /// <summary>Adds the operative to every union part.</summary>
        public void AddUnionWhereOperative(string family, string qualifiedName, ComparisonOperator op, object value)
        {
            // Only parts already added receive the operative; it is not added to the plain where
            // list or to parts added later.
            foreach (DBOperativeCollection part in m_unionWheres)
                part.Add(new IDOperativeByCommonID(family, qualifiedName, op, value));
        }

        public Result AddOrderBy(IDOperative op)
        {
            // Check rejects any operative that is not by CommonID, which the cast in Execute
            // relies on.
            Result res = Check(op);
            if (res.IsSuccess)
                m_orderBys.Add(op);
            return res;
        }

        /// <summary>
        /// Runs the query, at most maxRecords rows (SysConfig.MaximumLookups when null); connection
        /// is not used.
        /// </summary>
        public Result ExecuteSql(object connection, int? maxRecords, out DataSetPager results, out string sql)
        {
            return Execute(false, maxRecords, out results, out sql);
        }

        public Result ExecuteSql(object connection, int? maxRecords, ref DataSetPager results)
        {
            string sql;
            // The generated text is discarded, and results is replaced whatever it held.
            return Execute(false, maxRecords, out results, out sql);
        }

        public Result ExecuteUnionSql(object connection, int? maxRecords, out DataSetPager results, out string sql)
        {
            return Execute(true, maxRecords, out results, out sql);
        }

        private Result Execute(bool union, int? maxRecords, out DataSetPager results, out string sql)
        {
            // The outputs are set before the try so a failed run returns null results and null
            // text.
            results = null;
            sql = null;
            try
            {
                // One list serves every union part and the LIMIT, so parameter names stay unique
                // across the whole statement.
                List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
                List<string> outputs = new List<string>();
                List<string> captions = new List<string>();
                SchemaColumn column;
                // Selects are resolved first, so select i is always output column ci.
                foreach (IDOperative op in m_selects)
                {
                    outputs.Add(Column(op, out column));
                    captions.Add(((IDOperativeByCommonID)op).QualifiedCommonID);
                }
                // A union run with no union parts falls back to the plain where list; a union run
                // with parts ignores that list entirely. Each part is resolved before From because
                // resolving can add tables.
                List<string> wheres = (union && m_unionWheres.Count > 0 ? m_unionWheres : new List<DBOperativeCollection> { m_wheres })
                    .Select(part => Where(part, " AND ", parameters)).ToList();
                // Order-by items refer to output aliases. With selects on x and y as c0 and c1,
                // ordering by y gives "c1", and ordering by an unselected z appends it as c2.
                List<string> orders = m_orderBys.Cast<IDOperativeByCommonID>().Select(op => "c"
                    + Output(Column(op, out column), op.QualifiedCommonID, outputs, captions)
                    + (op.Direction == OrderByDirection.Descending ? " DESC" : "")).ToList();
                QueryTable main;
                // From runs after every bind is resolved, so it sees every table; it can still add
                // the parent tables of primary relations.
                string from = From(out main);
                if (main.Table.PrimaryKeyColl.Count > 0)
                {
                    // Only the first key column is used, and it is output only if the same
                    // alias.column is not already selected.
                    string key = (string)main.Table.PrimaryKeyColl[0];
                    Output(main.Alias + "." + key, main.Table.CommonID + "." + main.Table.Columns.GetByName(key).CommonID, outputs, captions);
                }
                // A one-to-many join can repeat rows of the table it joins to, so
                // ApplyDistinctIfNeeded turns on DISTINCT only when such a join is present.
                bool distinct = m_selects.IsDistinctSelection || (m_selects.ApplyDistinctIfNeeded && m_tables.Any(t => t.OneToMany));
                // Every output gets the alias c followed by its index, which the ORDER BY items
                // and the captions depend on.
                string select = "SELECT " + (distinct ? "DISTINCT " : "") + string.Join(", ", outputs.Select((o, i) => o + " AS c" + i))
                    + " FROM " + from;

                StringBuilder text = new StringBuilder();
                // Each union part repeats the same select list and FROM clause; only its WHERE
                // differs, and an empty condition omits WHERE.
                for (int i = 0; i < wheres.Count; i++)
                {
                    if (i > 0)
                        text.Append(m_unionTypes[i] == UnionType.UnionAll ? " UNION ALL " : " UNION ");
                    text.Append(select).Append(wheres[i].Length > 0 ? " WHERE " + wheres[i] : "");
                }
                // The ORDER BY follows the last part, so it sorts the whole combined result.
                if (orders.Count > 0)
                    text.Append(" ORDER BY ").Append(string.Join(", ", orders));
                // A maxRecords of 0 yields no rows. The cap is sent as a parameter like every
                // other value.
                int cap = maxRecords ?? ServerApplication.SysConfig.MaximumLookups;
                text.Append(" LIMIT ").Append(Parameter(cap, null, parameters));
                sql = text.ToString();

                DataTable table = new DataTable();
                // A connection is opened for each run and closed once the table is filled.
                using (NpgsqlConnection connection = m_provider.OpenConnection())
                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                {
                    command.Parameters.AddRange(parameters.ToArray());
                    new NpgsqlDataAdapter(command).Fill(table);
                }
                // Captions are matched to result columns by position, which holds because the
                // columns come back in output order.
                for (int i = 0; i < captions.Count; i++)
                    table.Columns[i].Caption = captions[i];
                results = new DataSetPager();
                // The pager is given the cap that was applied to the query.
                results.Tables.Add(new DataTablePager(table) { MaxRecords = cap });
                return Result.Success;
            }
            catch (ResultException e)
            {
                // Unknown binds, unsupported operatives and join failures arrive here with their
                // own Result.
                return e.Result;
            }
            catch (Exception e)
            {
                // Any other failure, such as a database error or a value that fails to parse,
                // becomes result 32103 carrying the exception.
                return new Result(32103, ResultSeverity.Error, e.Message, e);
            }
        }

        /// <summary>
        /// The conditions of the operatives joined by glue; a null value compares as IS NULL.
        /// </summary>
        private string Where(IEnumerable<IDOperative> ops, string glue, List<NpgsqlParameter> parameters)
        {
            List<string> conditions = new List<string>();
            foreach (IDOperative op in ops)
            {
                // A nest's own operatives are combined with OR when AnyOf is set and AND
                // otherwise, and then wrapped in parentheses.
                IDOpNestCollection nest = op as IDOpNestCollection;
                if (nest != null)
                {
                    // An empty nest adds no condition.
                    if (nest.Collection.Count > 0)
                        conditions.Add("(" + Where(nest.Collection, nest.AnyOf ? " OR " : " AND ", parameters) + ")");
                    continue;
                }
                SchemaColumn column;
                // Column is called even when bare names are used, because resolving the bind is
                // what joins its table.
                string name = Column(op, out column);
                if (!m_dataSource.EnforceFullQualificationOnIDOperative)
                    name = column.Name;
                IDOperativeByCommonID byId = (IDOperativeByCommonID)op;
                // A null value becomes IS NULL whatever the comparison, so an equals or LIKE with
                // null also tests for null.
                if (byId.Value == null)
                    conditions.Add(name + " IS NULL");
                else if (byId.Comparison == ComparisonOperator.In)
                    conditions.Add(name + " IN (" + string.Join(", ",
                        ((IEnumerable)byId.Value).Cast<object>().Select(v => Parameter(v, column, parameters))) + ")");
                else
                    conditions.Add(name + s_operators[(int)byId.Comparison] + Parameter(byId.Value, column, parameters));
            }
            // With no conditions this returns an empty string, and Execute then writes no WHERE.
            return string.Join(glue, conditions);
        }

        /// <summary>
        /// The FROM clause: the first table that no primary relation joins, then each other table
        /// after the table it joins.
        /// </summary>
        private string From(out QueryTable main)
        {
            // A snapshot, because Join below can append to m_tables while the loop runs; tables
            // appended this way are not examined in this pass.
            foreach (QueryTable table in m_tables.ToList())
            {
                Relation relation = m_relations.Find(r => string.Equals(r.Child, table.Key, StringComparison.OrdinalIgnoreCase));
                // Only tables that were added on their own and have a relation get attached;
                // tables joined along a path already have a parent.
                if (table.Parent != null || relation == null)
                    continue;
                // The part before the last dot is passed as the family and the rest as the table
                // path, so "Sales.Order" gives family Sales and table Order.
                int dot = relation.Parent.LastIndexOf('.');
                // Adds the parent table when the query does not hold it yet.
                QueryTable parent = Join(relation.Parent.Substring(0, dot), relation.Parent.Substring(dot + 1));
                SchemaColumn childColumn = table.Table.Columns.FindCommonId(relation.ChildProperty);
                SchemaColumn parentColumn = parent == null ? null : parent.Table.Columns.FindCommonId(relation.ParentProperty);
                if (childColumn == null || parentColumn == null)
                    throw new ResultException(SchemaLoader.Unknown(relation.Parent + " to " + relation.Child));
                table.Parent = parent;
                table.On = table.Alias + "." + childColumn.Name + " = " + parent.Alias + "." + parentColumn.Name;
                table.OneToMany = relation.OneToMany;
            }

            // Because m_tables keeps insertion order, the main table is the earliest added table
            // that is still parentless.
            main = m_tables.Find(t => t.Parent == null);
            if (main == null)
                throw new ResultException(new Result(32102, ResultSeverity.Error, "The query has no table"));
            StringBuilder from = new StringBuilder(main.Table.Name + " " + main.Alias);
            List<QueryTable> done = new List<QueryTable> { main };
            // Each step takes a table whose parent is already written, so every JOIN follows the
            // table it refers to. A second parentless table can never be taken and raises 32102.
            while (done.Count < m_tables.Count)
            {
                QueryTable next = m_tables.Find(t => !done.Contains(t) && done.Contains(t.Parent));
                if (next == null)
                    throw new ResultException(new Result(32102, ResultSeverity.Error,
                        "No relation joins " + m_tables.First(t => !done.Contains(t)).Key + " to " + main.Key));
                from.Append(" LEFT JOIN ").Append(next.Table.Name).Append(' ').Append(next.Alias).Append(" ON ").Append(next.On);
                done.Add(next);
            }
            return from.ToString();
        }

        /// <summary>
        /// The table of "Family.Path", added with the tables before it on the path; null when the
        /// dictionary has no such table or relation.
        /// </summary>
        private QueryTable Join(string family, string path)
        {
            // Using the normalized family lets calls with different spellings of the same family
            // share one joined table.
            string key = SchemaLoader.FamilyOf(family) + "." + path;
            QueryTable joined = m_tables.Find(t => string.Equals(t.Key, key, StringComparison.OrdinalIgnoreCase));
            if (joined != null)
                return joined;

            // For "Order.Customer.Address" the prefix "Order.Customer" is joined first by
            // recursion, and "Address" names a foreign key column of that table.
            int dot = path.LastIndexOf('.');
            SchemaTable table = null;
            QueryTable parent = null;
            SchemaColumn foreignKey = null;
            if (dot < 0)
                m_loader.GetTableInfo(family, path, out table);
            else if ((parent = Join(family, path.Substring(0, dot))) != null)
                table = m_loader.GetReferencedTable(foreignKey = parent.Table.Columns.FindCommonId(path.Substring(dot + 1)));
            if (table == null)
                return null;

            // A table joined along a path is never marked one-to-many.
            joined = new QueryTable { Key = key, Table = table, Alias = "t" + m_tables.Count, Parent = parent };
            if (parent != null)
                joined.On = joined.Alias + "." + table.PrimaryKeyColl[0] + " = " + parent.Alias + "." + foreignKey.Name;
            m_tables.Add(joined);
            return joined;
        }

        /// <summary>
        /// The column of an operative's bind as "alias.column", its table added to the query;
        /// throws a ResultException for an unknown bind.
        /// </summary>
        private string Column(IDOperative op, out SchemaColumn column)
        {
            IDOperativeByCommonID byId = op as IDOperativeByCommonID;
            if (byId == null)
                throw new ResultException(new Result(32101, ResultSeverity.Error, "The query cannot use a " + op.GetType().Name));
            string bind = byId.QualifiedCommonID;
            // The text before the last dot is the table path and the rest is the column, so
            // "Order.Customer.Name" joins Order and its Customer table and names the Name column.
            // A bind with no dot is reported as unknown.
            int dot = bind.LastIndexOf('.');
            QueryTable table = dot < 0 ? null : Join(byId.ProductFamilyAndTableArray[0].sProductFamily, bind.Substring(0, dot));
            column = table == null ? null : table.Table.Columns.FindCommonId(bind.Substring(dot + 1));
            if (column == null)
                throw new ResultException(SchemaLoader.Unknown(byId.ProductFamilyAndTableArray[0].sProductFamily + "." + bind));
            return table.Alias + "." + column.Name;
        }

        private Result Check(IDOperative op)
        {
            try
            {
                SchemaColumn column;
                // The column text is discarded; resolving still joins the bind's tables as a side
                // effect.
                Column(op, out column);
                return Result.Success;
            }
            catch (ResultException e)
            {
                // Only ResultException is turned into a Result here; other exceptions reach the
                // caller.
                return e.Result;
            }
        }

        /// <summary>The index of a result column, added when it is not one yet.</summary>
        private static int Output(string column, string caption, List<string> outputs, List<string> captions)
        {
            // Matching is on the exact alias.column text, and an existing column keeps its first
            // caption.
            int index = outputs.IndexOf(column);
            if (index < 0)
            {
                outputs.Add(column);
                captions.Add(caption);
                index = outputs.Count - 1;
            }
            return index;
        }

        /// <summary>
        /// Adds a parameter of the value as its column compares it: a bool as Y/N, text parsed for a
        /// number or date column.
        /// </summary>
        private static string Parameter(object value, SchemaColumn column, List<NpgsqlParameter> parameters)
        {
            // Only bools and strings are converted; other values are passed through unchanged,
            // which is why the LIMIT can be sent with no column.
            string text = value as string;
            if (value is bool)
                value = (bool)value ? "Y" : "N";
            else if (text != null)
                switch (column.DbType)
                {
                    case DbType.Int16:
                    case DbType.Int32:
                    case DbType.Int64:
                        value = long.Parse(text);
                        break;
                    case DbType.Decimal:
                    case DbType.Double:
                    case DbType.Currency:
                        value = decimal.Parse(text);
                        break;
                    case DbType.Date:
                    case DbType.DateTime:
                        value = DateTime.Parse(text);
                        break;
                }
            // The name is taken from the count before adding, so the third parameter is named p2
            // and is written as "@p2".
            parameters.Add(new NpgsqlParameter("p" + parameters.Count, value));
            return "@p" + (parameters.Count - 1);
        }

        private static DBOperativeCollection Copy(DBOperativeCollection operatives)
        {
            // The distinct flags are carried over because Execute reads them from the select list.
            DBOperativeCollection copy = new DBOperativeCollection
            {
                IsDistinctSelection = operatives.IsDistinctSelection,
                ApplyDistinctIfNeeded = operatives.ApplyDistinctIfNeeded
            };
            copy.AddRange(operatives);
            return copy;
        }
    }
}
