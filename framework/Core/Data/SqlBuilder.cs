using System;
using System.Collections.Generic;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
    /// <summary>
    /// How the builder names the columns of where operatives.
    /// </summary>
    public class SqlDataSource
    {
        /// <summary>Qualifies every where column with its table alias.</summary>
        public bool EnforceFullQualificationOnIDOperative { get; set; }
    }

    /// <summary>
    /// Builds a SELECT from operatives on CommonID paths, joining tables along the data
    /// dictionary's foreign keys, and runs it with every value as a parameter.
    /// </summary>
    public class SqlBuilder
    {
        private readonly CDBProvider m_provider;
        private readonly SqlDataSource m_dataSource = new SqlDataSource();
        private DBOperativeCollection m_selects = new DBOperativeCollection();
        private DBOperativeCollection m_wheres = new DBOperativeCollection();
        private DBOperativeCollection m_orderBys = new DBOperativeCollection();
        private List<DBOperativeCollection> m_unionWheres = new List<DBOperativeCollection>();

        public SqlBuilder(CDBProvider provider)
        {
            m_provider = provider;
        }

        public SqlDataSource DataSource { get { return m_dataSource; } }
        public DBOperativeCollection SelectOperatives { get { return m_selects; } }
        public DBOperativeCollection WhereOperatives { get { return m_wheres; } }
        public DBOperativeCollection OrderByOperatives { get { return m_orderBys; } }
        public IEnumerable<DBOperativeCollection> UnionWhereOperatives { get { return m_unionWheres; } }

        public void InitializeQuery() { throw new NotImplementedException("[data]"); }

        public Result AddTableToQuery(string family, string commonId) { throw new NotImplementedException("[data]"); }

        public Result AddSelectColumn(string family, string bind) { throw new NotImplementedException("[data]"); }

        public Result AddPrimaryRelation(string childPCK, string parentProperty, string childProperty, string parentKeyProperty,
            CardinalityRelation cardinality) { throw new NotImplementedException("[data]"); }

        public void SetAllSelectColumns(DBOperativeCollection selects) { throw new NotImplementedException("[data]"); }

        public void AddSelectOperative(IDOperativeByCommonID op) { throw new NotImplementedException("[data]"); }

        public void SetAllWhereOperatives(DBOperativeCollection wheres) { throw new NotImplementedException("[data]"); }

        public void AddWhereIDOperativeByCommonID(IDOperativeByCommonID op) { throw new NotImplementedException("[data]"); }

        public void AddWhereNestOperative(IDOpNestCollection nest) { throw new NotImplementedException("[data]"); }

        public void AddWhereIDOperative(IDOperative op) { throw new NotImplementedException("[data]"); }

        public void AddWhereOperative(string family, string qualifiedName, ComparisonOperator op, object value) { throw new NotImplementedException("[data]"); }

        public void AddUnionWhereOperative(DBOperativeCollection wheres, UnionType type) { throw new NotImplementedException("[data]"); }

        public void AddUnionWhereOperative(string family, string qualifiedName, ComparisonOperator op, object value) { throw new NotImplementedException("[data]"); }

        public Result AddOrderBy(IDOperative op) { throw new NotImplementedException("[data]"); }

        public Result ExecuteSql(object connection, int? maxRecords, out DataSetPager results, out string sql) { throw new NotImplementedException("[data]"); }

        public Result ExecuteSql(object connection, int? maxRecords, ref DataSetPager results) { throw new NotImplementedException("[data]"); }

        public Result ExecuteUnionSql(object connection, int? maxRecords, out DataSetPager results, out string sql) { throw new NotImplementedException("[data]"); }
    }
}
