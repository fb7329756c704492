/*
 * Exercises the data layer against the seeded database: the search service turning grid state and
 * posted criteria into operatives and SQL, the SQL builder's joins, filters, unions and distinct
 * handling, paging events, failure results for unknown common IDs, and the schema dictionary with
 * its caches. Each test builds its own SqlBuilder through Builder, executes it through Run and
 * reads rows back with Column. Most tests assert both the generated SQL text and the returned
 * rows. The only state the tests share is Provider. A builder is reused only within one test,
 * after InitializeQuery resets it.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Operatives;
using Welririx.Core.Data.Paging;
using Welririx.Search.Service;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Search.Tests
{
    /// <summary>The data dictionary, the SQL builder, paging and the search service, on the seeded database.</summary>
    public class DataTests
    {
        /// <summary>
        /// One provider serves every builder and request context in a test; xUnit makes a new class
        /// instance for each test, so no two tests share it.
        /// </summary>
        private readonly CDBProvider Provider = new CDBProvider();

        private SqlBuilder Builder()
        {
            SqlBuilder builder = new SqlBuilder(Provider);
            // Every builder in these tests has this flag on, so the asserted SQL text is produced
            // with it set.
            builder.DataSource.EnforceFullQualificationOnIDOperative = true;
            return builder;
        }

        private static DataTablePager Run(SqlBuilder builder, out string sql, int? max = null)
        {
            DataSetPager results;
            // The result is asserted before the first table is read. When max is null the row cap
            // falls back to the configured maximum, as the MaxRecords check in the wildcard test
            // shows.
            builder.ExecuteSql(null, max, out results, out sql).Assert();
            return results.Tables[0];
        }

        private static string[] Column(DataTablePager pager, int index)
        {
            // Cells are stringified in row order with ToString, so a DBNull cell comes back as an
            // empty string.
            return pager.DataTable.Rows.Cast<DataRow>().Select(r => r[index].ToString()).ToArray();
        }

        private static GridState Grid(params string[] binds)
        {
            GridState state = new GridState();
            // Each bind serves as both the column ID and its Bind on the employee moniker, so
            // every bind is a path that starts at Employee.
            foreach (string bind in binds)
                state.Columns.Add(new GridColumn { ID = bind, Moniker = "Welririx.Resources.Employee", Bind = bind });
            return state;
        }

        [Fact]
        public void SearchServiceRunsTheGridAndPostedCriteria()
        {
            GridState state = Grid("Employee.EmployeeNumber", "Employee.Contact.Identity.LastName");
            // No direction is set here, yet the expected SQL orders this column DESC.
            state.SortColumns.Add(new SortColumn { Name = "Employee.EmployeeNumber" });
            // The posted DATA holds one ITEM whose dest and LIKE pattern become the single where
            // operative checked below.
            RequestContext context = new RequestContext
            {
                Provider = Provider,
                GridState = state,
                SetResultingGridData = true,
                VisualContext = new VisualContext(null, null, null, null, "Welririx.Search.SearchApplet",
                    "<DATA><COMP id=\"f\"><ITEM name=\"f_SearchEdit_Number\" monk=\"Welririx.Resources.Employee\" dest=\"EmployeeNumber\">E00%</ITEM></COMP></DATA>")
            };

            SearchResults results = SearchUIService.PerformSearch(context);

            // Grid columns are selected in grid order as c0 and c1, then the employee key is
            // appended as c2. The two-hop path Contact.Identity becomes two LEFT JOINs, t1 and t2.
            // Both the pattern and the row limit are bound as parameters.
            Assert.Equal("SELECT t0.employee_number AS c0, t2.last_name AS c1, t0.employee_id AS c2 FROM res_employee t0"
                + " LEFT JOIN res_contact t1 ON t1.contact_id = t0.contact_id LEFT JOIN res_identity t2 ON t2.identity_id = t1.identity_id"
                + " WHERE t0.employee_number LIKE @p0 ORDER BY c0 DESC LIMIT @p1", results.SQL);
            DataTablePager table = results.Results.Tables[0];
            Assert.Equal(new[] { "E006", "E005", "E004", "E003", "E002", "E001" }, Column(table, 0));
            Assert.Equal(new[] { "Smith", "Taylor", "Brown", "Jones", "Smyth", "Smith" }, Column(table, 1));
            Assert.Equal("Employee.Contact.Identity.LastName", table.DataTable.Columns[1].Caption);
            // Single proves the posted item produced exactly one operative. Its product family
            // comes from the moniker's first two segments, and its common ID is the table plus the
            // dest.
            IDOperativeByCommonID where = (IDOperativeByCommonID)results.WhereOperatives.Single();
            Assert.Equal("Welririx.Resources", where.ProductFamilyAndTableArray[0].sProductFamily);
            Assert.Equal("Employee.EmployeeNumber", where.QualifiedCommonID);
            Assert.Equal(ComparisonOperator.Like, where.Comparison);
            // The six rows also land in the grid state, because SetResultingGridData is set on the
            // context.
            Assert.Equal(6, state.Rows.Count);
        }

        [Fact]
        public void SearchServiceUnitesInitialAndUnionOperativesEachWithThePostedCriteria()
        {
            DBOperativeCollection initial = new DBOperativeCollection();
            initial.Add(new IDOperativeByCommonID("Resources", "Employee.Status", ComparisonOperator.In, new ArrayList { "I", "L" }));
            DBOperativeCollection union = new DBOperativeCollection();
            union.Add(new IDOperativeByCommonID("Resources", "Employee.Status", ComparisonOperator.Equals, "L"));
            RequestContext context = new RequestContext
            {
                Provider = Provider,
                GridState = Grid("Employee.EmployeeNumber"),
                InitialWhereOperatives = initial,
                UnionWhereOperatives = union,
                VisualContext = new VisualContext(null, null, null, null, "Welririx.Search.SearchApplet",
                    "<DATA><COMP id=\"f\"><ITEM name=\"SearchEdit_Number\" monk=\"Welririx.Resources.Employee\" dest=\"EmployeeNumber\">E005</ITEM></COMP></DATA>")
            };

            SearchResults results = SearchUIService.PerformSearch(context);

            // UNION ALL keeps the match from each part, which gives two identical rows.
            Assert.Equal(new[] { "E005", "E005" }, Column(results.Results.Tables[0], 0));
            Assert.Contains(" UNION ALL ", results.SQL);
        }

        [Fact]
        public void SearchServiceCreatesOperativesWithoutRunning()
        {
            DBOperativeCollection wheres = new DBOperativeCollection();
            wheres.Add(new IDOperativeByCommonID("Resources", "Employee.Status", ComparisonOperator.Equals, "A"));
            wheres.Add(new IDOperativeByCommonID("Resources", "Employee.EmployeeNumber", ComparisonOperator.Like, "E00%"));
            DBOperativeCollection selects = new DBOperativeCollection();
            selects.Add(new IDOperativeByCommonID("Resources", "Employee.Department.Description"));
            DBOperativeCollection orders = new DBOperativeCollection();
            orders.Add(new IDOperativeByCommonID("Resources", "Employee.HireDate", OrderByDirection.Descending));
            // A factory, so each call builds a fresh context around the same three collections and
            // the second call can reuse them.
            Func<RequestContext> context = () => new RequestContext
            {
                Provider = Provider,
                Substitute = true,
                UseDynamicDistinct = true,
                InitialWhereOperatives = wheres,
                SelectOperatives = selects,
                OrderByOperatives = orders
            };

            // This builds the operative collections only, without producing SQL or executing
            // anything.
            SearchResults results = SearchUIService.CreateSearchOperatives(context());

            Assert.Null(results.SQL);
            Assert.Null(results.Results);
            Assert.Equal(wheres, results.WhereOperatives);
            // The returned where collection equals the input but is a different instance, so the
            // caller's collection is not the one handed back.
            Assert.NotSame(wheres, results.WhereOperatives);
            Assert.Equal(selects, results.SelectOperatives);
            // UseDynamicDistinct on the context surfaces as ApplyDistinctIfNeeded on the select
            // collection.
            Assert.True(results.SelectOperatives.ApplyDistinctIfNeeded);
            Assert.Equal(orders, results.OrderOperatives);

            results = SearchUIService.PerformSearch(context());
            Assert.Equal(new[] { "Operations", "Engineering", "Engineering", "Administration" }, Column(results.Results.Tables[0], 0));
            Assert.StartsWith("SELECT t1.description AS c0, t0.hire_date AS c1, t0.employee_id AS c2 FROM res_employee t0 LEFT JOIN res_department t1", results.SQL);
        }

        [Fact]
        public void WildcardsInListsAndRangesFilterAlongPaths()
        {
            SqlBuilder builder = Builder();
            // This joins the three-level path up front, so the LastName condition below resolves
            // to t2.
            Assert.True(builder.AddTableToQuery("Welririx.Resources", "Employee.Contact.Identity").IsSuccess);
            builder.AddSelectColumn("Resources", "Employee.EmployeeNumber").Assert();
            // In LIKE, an underscore matches exactly one character.
            builder.AddWhereOperative("Welririx.Resources", "Employee.Contact.Identity.LastName", ComparisonOperator.Like, "Sm_th");
            builder.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID("Resources", "Employee.Status",
                ComparisonOperator.In, new ArrayList { "A", "L" }));
            // A date bound may be a string or a DateTime; both become parameters.
            builder.AddWhereOperative("Resources", "Employee.HireDate", ComparisonOperator.LaterThanOrEqual, "2019-01-01");
            builder.AddWhereOperative("Resources", "Employee.HireDate", ComparisonOperator.EarlierThan, new DateTime(2023, 1, 1));
            builder.AddOrderBy(new IDOperativeByCommonID("Resources", "Employee.EmployeeNumber", OrderByDirection.Ascending)).Assert();

            string sql;
            DataTablePager table = Run(builder, out sql);

            // Conditions are ANDed in the order they were added. The IN list gets one parameter
            // per element, and an ascending ORDER BY carries no keyword.
            Assert.Contains(" WHERE t2.last_name LIKE @p0 AND t0.status IN (@p1, @p2) AND t0.hire_date >= @p3 AND t0.hire_date < @p4 ORDER BY c0 LIMIT @p5", sql);
            Assert.Equal(new[] { "E002", "E006" }, Column(table, 0));
            Assert.Equal(ServerApplication.SysConfig.MaximumLookups, table.MaxRecords);

            // The same builder runs again with max 1, which caps both the rows and MaxRecords.
            table = Run(builder, out sql, 1);
            Assert.Equal(new[] { "E002" }, Column(table, 0));
            Assert.Equal(1, table.MaxRecords);
        }

        [Fact]
        public void EffectiveOnlyLeavesOutExpiredAndFutureCodes()
        {
            SqlBuilder builder = Builder();
            builder.AddSelectColumn("Resources", "Department.Code").Assert();
            builder.AddOrderBy(new IDOperativeByCommonID("Resources", "Department.Code", OrderByDirection.Ascending));
            // The effective-only template yields two operatives: effective date at or before the
            // bound, and expire date null or after it, as the SQL below shows.
            foreach (IDOperative op in OperativeTemplateService.Create<CoreOperativeTemplateBuilder<IComponent>>("Resources", "Department")
                .AddEffectiveOnly().BuildOperatives())
                builder.AddWhereIDOperative(op);

            string sql;
            Assert.Equal(new[] { "ADM", "ENG", "FIN", "OPS" }, Column(Run(builder, out sql), 0));
            Assert.Contains("WHERE t0.effective_date <= @p0 AND (t0.expire_date IS NULL OR t0.expire_date > @p1)", sql);

            // InitializeQuery resets the builder, so the select column has to be added again.
            builder.InitializeQuery();
            builder.AddSelectColumn("Resources", "Department.Code").Assert();
            // With only the expire exclusion, NEW comes back, so this exclusion does not check the
            // effective date. There is no ORDER BY, so the test sorts the rows itself.
            builder.WhereOperatives.Add(OperativeTemplateService.Create<CoreOperativeTemplateBuilder<IComponent>>("Resources", "Department")
                .AddExpireExclusion(null).BuildOperatives());
            Assert.Equal(new[] { "ADM", "ENG", "FIN", "NEW", "OPS" }, Column(Run(builder, out sql), 0).OrderBy(c => c));
        }

        [Fact]
        public void UnionKeepsOrDropsDuplicatesAndEveryPartTakesCommonCriteria()
        {
            // Builds two union parts, ENG and ADM-or-ENG, which overlap on ENG.
            Func<UnionType, SqlBuilder> union = type =>
            {
                SqlBuilder builder = Builder();
                builder.AddSelectColumn("Resources", "Department.Code").Assert();
                DBOperativeCollection first = new DBOperativeCollection();
                first.Add(new IDOperativeByCommonID("Resources", "Department.Code", ComparisonOperator.Equals, "ENG"));
                DBOperativeCollection second = new DBOperativeCollection();
                second.Add(new IDOperativeByCommonID("Resources", "Department.Code", ComparisonOperator.In, new[] { "ADM", "ENG" }));
                builder.AddUnionWhereOperative(first, type);
                builder.AddUnionWhereOperative(second, type);
                return builder;
            };
            DataSetPager results;
            string sql;

            SqlBuilder all = union(UnionType.UnionAll);
            all.ExecuteUnionSql(null, null, out results, out sql).Assert();
            // UNION ALL keeps the duplicate, 1 + 2 = 3 rows.
            Assert.Equal(3, results.Tables[0].List.Count);
            Assert.Contains(" UNION ALL SELECT ", sql);

            // With a standard UNION the duplicate ENG collapses, leaving two rows.
            union(UnionType.Standard).ExecuteUnionSql(null, null, out results, out sql).Assert();
            Assert.Equal(new[] { "ADM", "ENG" }, Column(results.Tables[0], 0).OrderBy(c => c));
            Assert.DoesNotContain(" ALL ", sql);

            // A criterion added through this overload applies to every part. Adm% removes ENG from
            // both parts, so only one ADM row remains.
            all.AddUnionWhereOperative("Resources", "Department.Description", ComparisonOperator.Like, "Adm%");
            all.ExecuteUnionSql(null, null, out results, out sql).Assert();
            Assert.Equal(new[] { "ADM" }, Column(results.Tables[0], 0));
        }

        [Fact]
        public void DistinctOnlyWhenAOneToManyRelationIsJoined()
        {
            // Joins a skill table that may repeat an employee, plus a one-to-one extra table. The
            // result depends on the cardinality declared for the skill relation.
            Func<CardinalityRelation, string[]> numbers = cardinality =>
            {
                SqlBuilder builder = Builder();
                builder.AddTableToQuery("Agency.Custom", "EmployeeSkill").Assert();
                builder.AddWhereOperative("Agency.Custom", "EmployeeSkill.Skill", ComparisonOperator.Like, "%");
                builder.AddSelectColumn("Welririx.Resources", "Employee.EmployeeNumber").Assert();
                builder.AddTableToQuery("Agency.Custom", "EmployeeExtra").Assert();
                builder.AddSelectColumn("Agency.Custom", "EmployeeExtra.BadgeNumber").Assert();
                builder.AddPrimaryRelation("Custom.EmployeeSkill", "Resources.Employee", "EmployeeID", "EmployeeID", cardinality);
                builder.AddPrimaryRelation("Custom.EmployeeExtra", "Resources.Employee", "EmployeeID", "EmployeeID", CardinalityRelation.OneToOne);
                builder.SelectOperatives.ApplyDistinctIfNeeded = true;
                string sql;
                DataTablePager table = Run(builder, out sql);
                // Although EmployeeSkill was added first and became t0, the primary relation makes
                // the employee table the FROM base.
                Assert.Contains(" FROM res_employee t1 LEFT JOIN agy_employee_skill t0 ON t0.employee_id = t1.employee_id", sql);
                // DISTINCT is emitted only when a one-to-many relation is joined, even though
                // ApplyDistinctIfNeeded is set in both runs.
                Assert.Equal(cardinality == CardinalityRelation.OneToMany, sql.StartsWith("SELECT DISTINCT "));
                Assert.Equal(new[] { "B-200", "B-300", "B-600" }, Column(table, 1).Distinct().OrderBy(b => b));
                return Column(table, 0).OrderBy(n => n).ToArray();
            };

            // Without DISTINCT, E002 appears once per skill row.
            Assert.Equal(new[] { "E002", "E002", "E003", "E006" }, numbers(CardinalityRelation.OneToOne));
            Assert.Equal(new[] { "E002", "E003", "E006" }, numbers(CardinalityRelation.OneToMany));
        }

        [Fact]
        public void PagingRaisesAfterPageUnlessDisabled()
        {
            SqlBuilder builder = Builder();
            builder.AddSelectColumn("Resources", "Department.Code").Assert();
            string sql;
            DataTablePager table = Run(builder, out sql);
            int raised = 0;
            // The pager handler adds 1 and the view handler adds 10, so each page move that raises
            // both adds 11.
            table.AfterPage += (s, e) => { Assert.Same(table, e.Pager); raised++; };
            table.DefaultView.AfterPage += (s, e) => { Assert.Same(table, e.Pager); raised += 10; };

            table.MoveToPage(1);
            Assert.Equal(11, raised);
            // While auto paging is disabled, MoveToPage raises neither event.
            table.DisableAutoPage();
            table.MoveToPage(0);
            Assert.Equal(11, raised);
            table.EnableAutoPage();
            table.MoveToPage(0);
            Assert.Equal(22, raised);
            // PageSize defaults to the configured unpaged maximum.
            Assert.Equal(ServerApplication.SysConfig.MaximumUnPagedLookups, table.PageSize);
        }

        [Fact]
        public void UnknownCommonIdsFailWithAResult()
        {
            SqlBuilder builder = Builder();
            // Both an unknown table and an unknown relation on a known table fail.
            Assert.True(builder.AddTableToQuery("Resources", "Nothing").HasFailed);
            Assert.True(builder.AddTableToQuery("Resources", "Employee.Phone").HasFailed);
            Assert.True(builder.AddSelectColumn("Resources", "Employee.Nothing").HasFailed);
            Assert.True(builder.AddOrderBy(new IDOperativeByCommonID("Resources", "Employee.Contact.Nothing", OrderByDirection.Ascending)).HasFailed);
            // Failed adds leave no select operative behind.
            Assert.Empty(builder.SelectOperatives);

            builder.AddSelectColumn("Resources", "Employee.EmployeeNumber").Assert();
            // An unknown column in a where condition is not rejected when added. The failure comes
            // at execution, with the qualified ID in the message and no results.
            builder.AddWhereOperative("Resources", "Employee.Nothing", ComparisonOperator.Equals, "x");
            DataSetPager results;
            string sql;
            Result res = builder.ExecuteSql(null, null, out results, out sql);
            Assert.True(res.HasFailed);
            Assert.Contains("Resources.Employee.Nothing", res.Message);
            Assert.Null(results);

            builder.InitializeQuery();
            builder.AddSelectColumn("Resources", "Department.Code").Assert();
            builder.AddSelectColumn("Resources", "Employee.EmployeeNumber").Assert();
            // Two unrelated tables in one query fail at execution.
            Assert.True(builder.ExecuteSql(null, null, out results, out sql).HasFailed);
        }

        [Fact]
        public void DictionaryGivesTablesPathsOwnersExtensionsAndTheFamilyCache()
        {
            SchemaLoader loader = ServerApplication.GetSchemaLoader(Provider);
            CDBSchema schema = null;
            // Generating the schema for a three-level path lets the path resolve to its table
            // below.
            loader.GenerateSchemaByCommonID("Welririx.Resources", "Employee.Contact.Identity", ref schema).Assert();
            SchemaTable table = null;
            schema.GetTableByQualifiedPath("Employee.Contact.Identity", ref table).Assert();
            Assert.Equal("res_identity", table.Name);
            Assert.Equal("Resources", table.ProductFamily);
            Assert.Equal(new[] { "identity_id" }, table.PrimaryKeyColl.Cast<string>());
            // A path that is not in the generated schema fails rather than returning a table.
            Assert.True(schema.GetTableByQualifiedPath("Employee.Phone", ref table).HasFailed);

            loader.GetTableInfo("Resources", "Employee", out table).Assert();
            SchemaColumn status = table.Columns.GetByName("status");
            Assert.True(status.HasCheckConstraint);
            Assert.Equal(DbType.String, status.DbType);
            Assert.Equal("Resources.Contact", table.Columns.GetByName("contact_id").FKeyAsCommonID);
            Assert.Equal("UNIQUE", table.Columns.GetByName("employee_number").Key);
            // Display titles are empty until the search display strings are loaded for the
            // provider's name.
            table.LoadSearchDisplayStrings(Provider.Name).Assert();
            Assert.Equal("Hired", table.Columns.GetByName("hire_date").DisplayTitle);

            // The department schema holds exactly one table, and it is a code table.
            loader.GenerateSchemaByCommonID("Resources", "Department", ref schema).Assert();
            PoolEnumerator tables = schema.Tables.GetEnumerator();
            Assert.True(tables.MoveNext());
            Assert.Equal(TableType.Code, ((SchemaTable)tables.Value).TableType);
            Assert.False(tables.MoveNext());
            // An unknown name still succeeds, with an empty schema, unlike the table lookups
            // above.
            loader.GenerateSchemaByCommonID("Resources", "Nothing", ref schema).Assert();
            Assert.Equal(0, schema.Tables.Count);

            string owner = null;
            loader.GetProductFamilyOwner("Custom", ref owner).Assert();
            Assert.Equal("Agency", owner);
            Assert.True(loader.GetProductFamilyOwner("Nothing", ref owner).HasFailed);

            AgencyPageExtensionColl extensions;
            ServerApplication.GetPageExtensionCollection("Welririx.Search", "SearchApplet", "EmployeeSearch.ascx", out extensions).Assert();
            Assert.Equal(new[] { "Agency.Custom.EmployeeExtra", "Agency.Custom.EmployeeSkillList" }, extensions.Select(x => x.ChildMoniker));
            Assert.Equal("EmployeeID", extensions[1].ParentProperty);
            // A missing extension set answers the shared NoDataFound instance and sets the out
            // argument to null.
            Assert.Same(Result.NoDataFound, ServerApplication.GetPageExtensionCollection("Welririx.Search", "SearchApplet", "D.ascx", out extensions));
            Assert.Null(extensions);

            string databaseFamily = null, productFamily = null;
            bool isView = false;
            // A cache miss answers NoDataFound, again the shared instance.
            Assert.Same(Result.NoDataFound, ServerApplication.CheckProductFamilyTableCache(Provider, "Welririx.Resources.D", "D.Department.Code",
                ref owner, ref databaseFamily, ref productFamily, ref isView));
            ServerApplication.AddToProductFamilyTableCache(Provider, "Welririx.Resources.D", "D.Department.Code", "Welririx", "Resources", "Department", true);
            ServerApplication.CheckProductFamilyTableCache(Provider, "Welririx.Resources.D", "D.Department.Code",
                ref owner, ref databaseFamily, ref productFamily, ref isView).Assert();
            // The database family comes back prefixed with the owner, while the product family and
            // the view flag come back as stored.
            Assert.Equal(new object[] { "Welririx", "Welririx.Resources", "Department", true }, new object[] { owner, databaseFamily, productFamily, isView });
            // The cached values can be fed straight back into schema generation and path lookup.
            loader.GenerateSchemaByCommonID(databaseFamily, productFamily, ref schema).Assert();
            schema.GetTableByQualifiedPath(productFamily, ref table).Assert();
            Assert.Equal("res_department", table.Name);
        }
            [Fact]
        public void SearchServiceRefusesAnUnknownRangeOperatorAndAnUnparsableDate()
        {
            // Builds a posted range item from a from-operator and the from-box text; the to box is
            // always empty.
            Func<string, string, RequestContext> request = (from, text) => new RequestContext
            {
                Provider = Provider,
                GridState = Grid("Employee.EmployeeNumber"),
                VisualContext = new VisualContext(null, null, null, null, "Welririx.Search.SearchApplet",
                    "<DATA><COMP id=\"f\"><ITEM name=\"f_SearchRange_Hired\" kind=\"range\" from=\"" + from + "\" to=\"&lt;\">"
                    + "<BOX name=\"f_From\" monk=\"Welririx.Resources.Employee\" dest=\"HireDate\" fmt=\"Date\">" + text + "</BOX>"
                    + "<BOX name=\"f_To\" monk=\"Welririx.Resources.Employee\" dest=\"HireDate\" fmt=\"Date\"></BOX></ITEM></COMP></DATA>")
            };
            // An operator the service does not recognise throws ArgumentException.
            Assert.Throws<ArgumentException>(() => SearchUIService.CreateSearchOperatives(request("=&gt;", "2020-01-01")));
            // A valid operator with text that does not parse as a date throws
            // InvalidCastException.
            Assert.Throws<InvalidCastException>(() => SearchUIService.CreateSearchOperatives(request("&gt;", "soon")));
        }
    }
}
