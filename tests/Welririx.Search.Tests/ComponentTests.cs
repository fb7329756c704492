/*
 * Tests of components, applets and their metadata against a live database, run as the current user
 * from UserSecurityService. They rely on rows already stored there, such as departments ENG and
 * FIN, employee 3 and metadata table key 2. The grid tests drive a search applet through two
 * simulated page requests, an initial load and then a rule call. Tests that write rows delete them
 * before and in a finally block, so a failed run leaves nothing behind for the next one.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.SessionState;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.CodeDefinitionAccess;
using Welririx.Core.Configuration;
using Welririx.Core.Security;
using Welririx.MetaData;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Search.Tests
{
    public class ComponentTests
    {
        /// <summary>
        /// Every helper and test acts as this user, so its rights and default provider decide what
        /// each call may read or change.
        /// </summary>
        private static IAccessUser User { get { return UserSecurityService.CurrentUser; } }

        /// <summary>
        /// Creates a component by moniker for the current user; an unknown moniker gives null, as
        /// MonikersGiveTableAndCollectionComponents asserts.
        /// </summary>
        private static IComponent New(string moniker)
        {
            return ServerApplication.NewComponent(moniker, User);
        }

        /// <summary>
        /// Runs raw SQL on the user's default provider, used only for setup and cleanup; its result
        /// is ignored.
        /// </summary>
        private static void Sql(string sql)
        {
            ServerApplication.QueryDictionary(User.UsersDefaultProvider, sql);
        }

        /// <summary>
        /// Subclass that lets the tests call CheckForGridEnumerations on a grid state and table of
        /// their own.
        /// </summary>
        private class Search : SearchApplet
        {
            public Result DecodeEnumerations(GridState state, DataTable table)
            {
                return CheckForGridEnumerations(state, table);
            }
        }

        /// <summary>
        /// Builds a posted COL element whose monk is the first segment of the bind under
        /// Welririx.Resources; for example, "Employee.Department.Code" gives monk
        /// Welririx.Resources.Employee with the bind unchanged and type String.
        /// </summary>
        private static string Column(string id, string bind)
        {
            return "<COL id=\"" + id + "\" monk=\"Welririx.Resources." + bind.Split('.')[0] + "\" bind=\"" + bind + "\" type=\"String\"/>";
        }

        /// <summary>A grid rule of a search applet on a grid of two columns, as the client posts it; the answer.</summary>
        private static string GridRule(string rule, string first, string second, string rows)
        {
            // Both simulated requests share this one session, so whatever the first request keeps
            // in it is still there for the rule call.
            HttpSessionStateContainer session = new HttpSessionStateContainer("c", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            // Each call makes a page and then installs a fresh HttpContext for GenericSearch.aspx
            // that carries the shared session.
            Func<Page> request = () =>
            {
                Page page = WebHost.NewPage();
                HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/GenericSearch.aspx", ""), new HttpResponse(new StringWriter()));
                SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, session);
                return page;
            };
            // A null appletId makes VisualContext create a new instance id; with null data no
            // control values are posted.
            VisualContext context = new VisualContext("sGrid", request(), null, null, ParentApplet.Search, null);
            Applet applet;
            Applet.CreateApplet(out applet, null, context).Assert();
            // A second page stands for the separate POST that runs the rule on the same instance.
            Page rulePage = request();
            // Posts one grid ITEM named sGrid, which VisualContext parses into a GridState; the
            // GRID binds to the first column's table, and PrimaryColumn is its key.
            rulePage.Run(rule, "sGrid", context.InstanceId, ParentApplet.Search, "<DATA><COMP id=\"f\"><ITEM name=\"sGrid\" kind=\"grid\">"
                + "<GRID bind=\"" + first.Split('.')[0] + "\" primary=\"PrimaryColumn\">" + Column("PrimaryColumn", first) + Column("Other", second)
                + rows + "</GRID></ITEM></COMP></DATA>");
            // Run turns a failed result or an exception into a message for the client, so the
            // refusal texts appear inside this JSON answer.
            return rulePage.Answer();
        }

        [Fact]
        public void GridRulesRefuseADuplicateAMissingForeignValueAndADeleteOfAReferencedRow()
        {
            // ENG already exists, so the add is refused as a duplicate.
            Assert.Contains("A record with the value ENG already exists.",
                GridRule("AddRecord", "Department.Code", "Department.Description", "<ROW kind=\"add\"><C>ENG</C><C>Other</C></ROW>"));
            // The second column is a foreign code; CXX has no department row.
            Assert.Contains("The value CXX is not a valid Department.",
                GridRule("AddRecord", "Employee.EmployeeID", "Employee.Department.Code", "<ROW kind=\"add\"><C>999</C><C>CXX</C></ROW>"));
            // DEL posts the key to delete; ENG is referenced by other records.
            Assert.Contains("The record is still referenced by other records and cannot be deleted.",
                GridRule("DeleteRecord", "Department.Code", "Department.Description", "<DEL>ENG</DEL>"));
            // After the refused delete, ENG must still load.
            IComponent department = New("Welririx.Resources.Department");
            department.PrimaryKey = "ENG";
            Assert.True(department.LoadByKey().IsSuccess);
        }

        [Fact]
        public void CodeTableRowIsAddedLoadedUpdatedAndDeleted()
        {
            // Removes any C01 left by an earlier run so that Add below does not meet a duplicate.
            Sql("DELETE FROM res_department WHERE code = 'C01'");
            try
            {
                IComponent comp = New("Welririx.Resources.Department");
                Assert.True(comp.SetProperty("Department.Code", "C01").IsSuccess);
                // C01 was just deleted, so a load by code finds nothing.
                Assert.Same(Result.NoDataFound, comp.Load());

                // the row stays expired, so the searches of other tests never see it
                comp.Clear();
                comp.BeginTransaction();
                comp.SetProperty("Code", "C01");
                comp.SetProperty("Description", "Component test");
                comp.SetProperty("EffectiveDate", new DateTime(2010, 1, 2));
                comp.SetProperty("ExpireDate", new DateTime(2011, 1, 1));
                Assert.True(comp.Add().IsSuccess);
                Assert.True(comp.CommitTransaction().IsSuccess);

                // A second component loads the committed row by its code.
                IComponent other = New("Welririx.Resources.Department");
                other.SetProperty("Code", "C01");
                Assert.Same(Result.Success, other.Load());
                Assert.Equal("Component test", other.GetProperty("Department.Description"));
                Assert.Equal(new DateTime(2010, 1, 2), other.GetProperty("EffectiveDate"));

                // an update rolled back leaves the row; a committed one changes it
                other.BeginTransaction();
                other.SetProperty("Description", "Rolled back");
                Assert.True(other.Update().IsSuccess);
                other.RollBackTransaction();
                // Reloading after the rollback shows the text as it was before the update.
                Assert.True(other.LoadByKey().IsSuccess);
                Assert.Equal("Component test", other.GetProperty("Description"));
                other.BeginTransaction();
                other.SetProperty("Description", "Changed");
                // The date is given as text here and read back as a DateTime further down.
                other.SetProperty("ExpireDate", "2012-06-30");
                Assert.True(other.Update().IsSuccess);
                other.CommitTransaction();

                comp.Clear();
                comp.PrimaryKey = "C01";
                Assert.True(comp.LoadByKey().IsSuccess);
                Assert.Equal("Changed", comp.GetProperty("Description"));
                Assert.Equal(new DateTime(2012, 6, 30), comp.GetProperty("ExpireDate"));

                Assert.True(comp.Delete().IsSuccess);
                // Once deleted, the row no longer loads.
                Assert.Same(Result.NoDataFound, comp.LoadByKey());
            }
            finally
            {
                // Runs even when an assert above fails.
                Sql("DELETE FROM res_department WHERE code = 'C01'");
            }
        }

        [Fact]
        public void ForeignKeyIsSetByTheRelatedRowsCode()
        {
            IComponent employee = New("Welririx.Resources.Employee");
            // Setting a foreign code with no matching row gives NoDataFound and leaves the related
            // component without a key.
            Assert.Same(Result.NoDataFound, employee.SetProperty("Department.Code", "CXX"));
            IComponent related = (IComponent)employee.GetProperty("Employee.Department");
            Assert.Null(related.PrimaryKey);
            related.SetProperty("Code", "CXX");
            // The related component, given the code CXX, also fails its database check.
            Assert.True(related.CheckInDatabase().HasFailed);
            Assert.Same(Result.Success, employee.SetProperty("Department.Code", "FIN"));
            Assert.Equal("FIN", ((IComponent)employee.GetProperty("Department")).PrimaryKey);
            Assert.Equal("Finance", employee.GetProperty("Employee.Department.Description"));
            // An unknown property gives the result code 6010.
            Assert.Equal(6010, employee.SetProperty("Employee.Nothing", "x").Code);
        }

        [Fact]
        public void PropertiesFollowForeignKeysAndYesNoIsBool()
        {
            IComponent employee = New("Welririx.Resources.Employee");
            // A yes/no column reads as bool even before any row is loaded.
            Assert.IsType<bool>(employee.GetProperty("Employee.IsManager"));
            employee.PrimaryKey = "3";
            Assert.True(employee.LoadByKey().IsSuccess);
            Assert.Equal(false, employee.GetProperty("IsManager"));
            // Property paths can follow several foreign keys in turn, here from the supervisor to
            // the contact and then to the identity.
            Assert.Equal("Smyth", employee.GetProperty("Employee.Supervisor.Contact.Identity.LastName"));
            Assert.Equal(true, employee.GetProperty("Supervisor.IsManager"));
            Assert.Equal("ENG", ((IComponent)employee.GetProperty("Department")).PrimaryKey);
        }

        [Fact]
        public void MetaDataTableLoadsByKey()
        {
            // Uses the overload with a null second argument and casts the result to ITable.
            ITable table = (ITable)ServerApplication.NewComponent("Welririx.MetaData.Table", null, User);
            table.Key = 2;
            Assert.True(table.LoadByKey().IsSuccess);
            Assert.Equal("Welririx", table.ProductFamily.Owner);
            Assert.Equal("Resources", table.ProductFamily.Name);
            Assert.Equal("Employee", ((ITableBase)table).CommonID);
            table.Key = 999;
            Assert.Same(Result.NoDataFound, table.LoadByKey());
        }

        [Fact]
        public void MonikersGiveTableAndCollectionComponents()
        {
            Type type = null;
            Assert.True(ServerApplication.GetType("Agency.Custom.EmployeeSkillList", ref type).IsSuccess);
            Assert.NotNull(type.GetInterface(typeof(IComponentCollection).FullName));
            IComponentCollection list = (IComponentCollection)New("Agency.Custom.EmployeeSkillList");
            Assert.Equal("Agency.Custom.EmployeeSkill", list.ChildListCompMoniker);

            Assert.True(ServerApplication.GetType("Welririx.Resources.Employee", ref type).IsSuccess);
            Assert.Null(type.GetInterface(typeof(IComponentCollection).FullName));
            Assert.Equal("res_employee", New("Welririx.Resources.Employee").GetTheSchemaTable().Name);

            // An unknown moniker fails to resolve, and New returns null for it.
            Assert.True(ServerApplication.GetType("Welririx.Resources.CNothing", ref type).HasFailed);
            Assert.Null(New("Welririx.Resources.CNothing"));
        }

        [Fact]
        public void EnumeratedBindsBecomeEnumTypes()
        {
            // a char-coded enumeration decodes the grid's codes, through the module
            GridState state = new GridState();
            // The DataTable column's caption carries the same bind as the grid column.
            state.Columns.Add(new GridColumn { Moniker = "Welririx.Resources.Employee", Bind = "Employee.Status", DataType = DataType.Enumeration });
            DataTable table = new DataTable();
            table.Columns.Add("status").Caption = "Employee.Status";
            table.Rows.Add("A");
            table.Rows.Add("L");
            Assert.True(new Search().DecodeEnumerations(state, table).IsSuccess);
            // The stored codes A and L are replaced in place by the enumeration's names.
            Assert.Equal("Active", table.Rows[0][0]);
            Assert.Equal("OnLeave", table.Rows[1][0]);

            Type type = null;
            bool isChar = false;
            // IsManager is a yes/no column, so it has no enumeration type.
            Assert.True(EnumerationUtil.GetEnumerationTypeInfo("Welririx.Resources.Employee", "Employee.IsManager", ref type, ref isChar).HasFailed);

            // ON CONFLICT DO NOTHING lets the insert succeed when the rows already exist.
            Sql("INSERT INTO dd_enumeration VALUES ('Welririx.Resources.Employee', 'Employee.CGrade', 'Junior', '1'), " +
                "('Welririx.Resources.Employee', 'Employee.CGrade', 'Senior', '2') ON CONFLICT DO NOTHING");
            try
            {
                Assert.True(EnumerationUtil.GetEnumerationTypeInfo("Welririx.Resources.Employee", "Employee.CGrade", ref type, ref isChar).IsSuccess);
                // The codes 1 and 2 are numeric, so the enum is not char-coded and the value 2
                // names Senior.
                Assert.False(isChar);
                Assert.True(type.IsEnum);
                Assert.Equal("Senior", Enum.GetName(type, 2));
            }
            finally
            {
                Sql("DELETE FROM dd_enumeration WHERE bind = 'Employee.CGrade'");
            }
        }

        [Fact]
        public void AccessItemsAndTheConfiguredUsersRights()
        {
            CodeDefAccessItem item = null;
            Assert.Same(Result.Success, ServerApplication.GetCodeDefinitionTableAccessItems("Welririx", "Resources", "Department", ref item));
            // Department's add, edit and delete rights are stored as the codes 101, 102 and 103.
            Assert.Equal(new[] { 101, 102, 103 }, new[] { item.AddAccess, item.EditAccess, item.DeleteAccess });
            CodeDefAccessItem none = null;
            // Employee has no access items, so the result is NoDataFound and the ref stays null.
            Assert.Same(Result.NoDataFound, ServerApplication.GetCodeDefinitionTableAccessItems("Welririx", "Resources", "Employee", ref none));
            Assert.Null(none);

            Assert.True(UserSecurityService.IsCurrentUserAvailable);
            Assert.True(User.HasAccess(item.AddAccess));
            // The configured user holds the add right but not 104.
            Assert.False(User.HasAccess(104));
            Assert.NotNull(User.UsersDefaultProvider);
            Assert.Same(User.UsersDefaultProvider, User.GetProvider());
        }
    }
}
