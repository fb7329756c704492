/*
 * Drives the search applet's rules through the in-process page cycle under xunit. A custom test
 * framework triggers WebHost's one-time configuration repair before any test runs. Each
 * RuntimeTests instance owns one in-memory session, and every simulated request gets a fresh Page
 * and HttpContext over that session. Tests create a search applet as the popup page would, post a
 * rule call with form XML, and check the JSON answer and the session keys left behind. Others call
 * the applet or its static check directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Welririx.Core.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestFramework("Welririx.Search.Tests.WebTestFramework", "Welririx.Search.Tests")]

namespace Welririx.Search.Tests
{
    /// <summary>xunit's own, with the test process set up for pages before any test runs.</summary>
    public class WebTestFramework : XunitTestFramework
    {
        /// <summary>
        /// xunit creates the test framework before it runs any test, so the page made here runs
        /// WebHost's static constructor first; the page itself is discarded.
        /// </summary>
        public WebTestFramework(IMessageSink sink)
            : base(sink)
        {
            WebHost.NewPage();
        }
    }

    /// <summary>
    /// Pages in the test process. Without a host, the first System.Web page makes System.Web the
    /// configuration system, which then finds none of the application's settings: the
    /// process's own is put back, once, before any test page is made.
    /// </summary>
    internal static class WebHost
    {
        /// <summary>
        /// Runs once per process, the first time WebHost is used.
        /// </summary>
        static WebHost()
        {
            // ASP.NET loads the bin folder's assemblies first: applets are found among them.
            typeof(SearchApplet).Assembly.GetName();
            // The order matters: this first page lets System.Web install its configuration system,
            // and only after that is the private static field overwritten with a new
            // ClientConfigurationSystem.
            new System.Web.UI.Page();
            typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null,
                Activator.CreateInstance(typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true));
        }

        /// <summary>A framework page; made outside a request, as System.Web reads its settings then.</summary>
        internal static Page NewPage()
        {
            // Clears any context left by an earlier request, so the page is built outside a
            // request.
            HttpContext.Current = null;
            return new Page();
        }
    }

    /// <summary>A parent applet whose rule opens the search, as a page's applet does.</summary>
    public class ParentApplet : ChildVisualApplet
    {
        internal const string Search = "Welririx.Search.SearchApplet";

        public Result OpenSearch()
        {
            Applet child;
            // ebDept is the source control that the search's selected value is later sent back to,
            // as the SelectRecord test shows.
            return Applet.CreateApplet(out child, CurrentUser, new VisualContext("ebDept", Page, null, null, Search, VContext.Data));
        }
    }

    /// <summary>
    /// The request cycle in process: requests over one session, rules run as the page runs a
    /// posted rule call, answers read as the client gets them.
    /// </summary>
    public class RuntimeTests
    {
        private const string Search = ParentApplet.Search;

        /// <summary>
        /// A posted search form: a LastName edit holding a wildcard, the grid-name box marked
        /// keep=1, a check box, and two ranges, the second of which has an empty upper bound.
        /// </summary>
        private const string Criteria = "<DATA><COMP id=\"form1\">"
            + "<ITEM name=\"SearchEdit_LastName\" monk=\"Welririx.Resources.Employee\" dest=\"LastName\" kind=\"edit\" fmt=\"Unformatted\">Smi%</ITEM>"
            + "<ITEM name=\"searchEditBoxGridName\" monk=\"\" dest=\"\" kind=\"edit\" fmt=\"Unformatted\" keep=\"1\">sGrid</ITEM>"
            + "<ITEM name=\"ckEffectiveOnly\" monk=\"\" dest=\"\" kind=\"check\">true</ITEM>"
            + "<ITEM name=\"SearchRange_Hired\" kind=\"range\" from=\"&gt;=\" to=\"&lt;=\">"
            + "<BOX name=\"Hired_from\" monk=\"Welririx.Resources.Employee\" dest=\"HireDate\" fmt=\"Date\">2020-01-01</BOX>"
            + "<BOX name=\"Hired_to\" monk=\"Welririx.Resources.Employee\" dest=\"HireDate\" fmt=\"Date\">2020-12-31</BOX></ITEM>"
            + "<ITEM name=\"SearchRange_Id\" kind=\"range\" from=\"&gt;=\" to=\"&lt;=\">"
            + "<BOX name=\"Id_from\" monk=\"Welririx.Resources.Employee\" dest=\"EmployeeID\" fmt=\"WholeNumber\">3</BOX>"
            + "<BOX name=\"Id_to\" monk=\"Welririx.Resources.Employee\" dest=\"EmployeeID\" fmt=\"WholeNumber\"></BOX></ITEM>"
            + "</COMP></DATA>";

        /// <summary>
        /// xunit makes a new instance for each test, so each test gets its own session and no state
        /// carries over.
        /// </summary>
        private readonly HttpSessionStateContainer m_session = new HttpSessionStateContainer("s", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);

        /// <summary>
        /// Read through the current context, so this is the session that the latest Request
        /// attached.
        /// </summary>
        private HttpSessionState Session { get { return HttpContext.Current.Session; } }

        /// <summary>A page for a new request on the test's session.</summary>
        private Page Request(string path)
        {
            // The page is made before the context is set, so it is constructed outside a request;
            // only after that is the request installed.
            Page page = WebHost.NewPage();
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost" + path, ""), new HttpResponse(new StringWriter()));
            // Attaches the test's session, so every request within one test shares applet state.
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, m_session);
            return page;
        }

        /// <summary>A search applet created as a popup page creates it; returns its instance id.</summary>
        private string NewSearch(out Applet applet, string data = null)
        {
            // No parent applet or user; CreateApplet sets InstanceId, and the applet's session
            // keys start with that id.
            VisualContext context = new VisualContext("ebDept", Request("/GenericSystemSearch.aspx"), null, null, Search, data);
            Assert.True(Applet.CreateApplet(out applet, null, context).IsSuccess);
            return context.InstanceId;
        }

        private string NewSearch()
        {
            Applet applet;
            return NewSearch(out applet);
        }

        private string RuleCall(string rule, string source, string appletId, string moniker, string data)
        {
            Page page = Request("/GenericSearch.aspx");
            // Runs the named rule on the applet with that id and moniker, as a posted rule call
            // would; Answer gives the JSON sent to the client.
            page.Run(rule, source, appletId, moniker, data);
            return page.Answer();
        }

        [Fact]
        public void ClearFormEmptiesThePostedCriteriaButTheKeptOnes()
        {
            // ClearForm answers a value command for each posted control: edits and range boxes get
            // empty text and the check box gets false, while the grid-name box with keep=1 gets
            // none.
            string json = RuleCall("ClearForm", "SearchClearButton", NewSearch(), Search, Criteria);

            Assert.Contains("{\"cmd\":\"value\",\"id\":\"SearchEdit_LastName\",\"value\":\"\"}", json);
            Assert.Contains("{\"cmd\":\"value\",\"id\":\"ckEffectiveOnly\",\"value\":\"false\"}", json);
            Assert.Contains("{\"cmd\":\"value\",\"id\":\"Hired_from\",\"value\":\"\"}", json);
            Assert.Contains("{\"cmd\":\"value\",\"id\":\"Hired_to\",\"value\":\"\"}", json);
            Assert.DoesNotContain("searchEditBoxGridName", json);
        }

        [Fact]
        public void ReportParameterReadsTheControlByItsBind()
        {
            Applet applet;
            // The criteria passed as creation data are what GetReportParameter reads.
            NewSearch(out applet, Criteria);
            SearchApplet search = (SearchApplet)applet;

            Assert.Equal("Smi%", search.GetReportParameter("Employee.LastName"));
            // A range gives an object[] of its from and to values, typed by the box format, so
            // 2020-12-31 comes back as a DateTime.
            object[] range = (object[])search.GetReportParameter("Employee.HireDate");
            Assert.Equal(new DateTime(2020, 12, 31), range[1]);
            // The empty upper bound of a WholeNumber range becomes Int32.MaxValue, so 3 to nothing
            // reads as 3 up to the largest int.
            Assert.Equal(new object[] { 3, Int32.MaxValue }, (object[])search.GetReportParameter("Employee.EmployeeID"));
            // A bind that no control carries gives null.
            Assert.Null(search.GetReportParameter("Employee.FirstName"));
        }

        [Fact]
        public void QuitSearchClosesTheViewAndForgetsTheInstance()
        {
            string apid = NewSearch();

            // QuitSearch answers a single close command with no URL and removes every session key
            // that starts with the instance id.
            string json = RuleCall("QuitSearch", "SearchCloseButton", apid, Search, null);

            Assert.Equal("{\"commands\":[{\"cmd\":\"close\",\"commands\":[],\"url\":null}]}", json);
            Assert.DoesNotContain(Session.Keys.Cast<string>(), k => k.StartsWith(apid));
        }

        [Fact]
        public void SelectRecordHandsTheReturnColumnToTheParentsSourceControl()
        {
            // The parent applet is created on its own page, and its OpenSearch rule is then run as
            // a posted call, which creates the search as its child.
            VisualContext parent = new VisualContext(null, Request("/Example.aspx"), null, null, "Welririx.Search.Tests.ParentApplet", null);
            Applet applet;
            Applet.CreateApplet(out applet, null, parent);
            Page page = Request("/Example.aspx");
            page.Run("OpenSearch", "btnDept", parent.InstanceId, parent.Moniker.MonikerName, null);
            // The child's id comes from the list the parent keeps in the session under its id plus
            // .wx.children.
            string child = ((IList<VisualDelegate>)Session[parent.InstanceId + ".wx.children"]).Single().AppletID;

            // The grid has one selected row, and returnColumnIdentifier names the column to hand
            // back, so Sales is returned rather than the key D2.
            string json = RuleCall("SelectRecord", "sGrid", child, Search, "<DATA><COMP id=\"form1\">"
                + "<ITEM name=\"sGrid\" kind=\"grid\"><GRID bind=\"Department\" primary=\"PrimaryColumn\">"
                + "<COL id=\"PrimaryColumn\" bind=\"Department.Code\" type=\"String\"/><COL id=\"Name\" bind=\"Department.Name\" type=\"String\"/>"
                + "<ROW kind=\"sel\"><C>D2</C><C>Sales</C></ROW></GRID></ITEM>"
                + "<ITEM name=\"returnColumnIdentifier\" monk=\"\" dest=\"\" kind=\"edit\">Department.Name</ITEM></COMP></DATA>");

            // Inside the close command is a value command for the parent's source control and the
            // URL of the parent page with its instance id and moniker.
            Assert.Equal("{\"commands\":[{\"cmd\":\"close\",\"commands\":[{\"cmd\":\"value\",\"id\":\"ebDept\",\"value\":\"Sales\"}],"
                + "\"url\":\"/Example.aspx?apid=" + parent.InstanceId + "&monk=Welririx.Search.Tests.ParentApplet\"}]}", json);
            // The answer is also left pending in the session for the parent, and the child's link
            // to its parent is removed.
            Assert.NotNull(Session[Page.PendingKey(parent.InstanceId)]);
            Assert.Null(Session[child + ".wx.parent"]);
        }

        [Fact]
        public void AFailedRuleAnswersAMessage()
        {
            // An unknown rule is answered with a message command that has a null title, rather
            // than an exception.
            Assert.Equal("{\"commands\":[{\"cmd\":\"message\",\"title\":null,\"text\":\"No rule NoSuchRule in SearchApplet\"}]}",
                RuleCall("NoSuchRule", "b", NewSearch(), Search, null));
            // Truncated posted XML also ends in a message command.
            Assert.Contains("\"cmd\":\"message\"", RuleCall("SelectRecord", "b", NewSearch(), Search, "<DATA><COMP><ITEM"));
        }
            [Fact]
        public void PopulateSearchGridFromMapShowsTheListedComponents()
        {
            // Two employees are loaded by key into a ComponentList keyed by the same primary keys.
            ComponentList list = new ComponentList();
            foreach (int key in new[] { 2, 5 })
            {
                IComponent employee = ServerApplication.NewComponent("Welririx.Resources.Employee", UserSecurityService.CurrentUser);
                employee.PrimaryKey = key;
                employee.LoadByKey().Assert();
                list.Add(key, employee);
            }
            // GetAppletInstance reopens the applet that NewSearch created, with a posted grid of
            // ID and number columns whose name is given by searchEditBoxGridName.
            VisualContext context = new VisualContext(null, Request("/GenericSearch.aspx"), null, NewSearch(), Search, "<DATA><COMP id=\"form1\">"
                + "<ITEM name=\"searchEditBoxGridName\" kind=\"edit\">sGrid</ITEM><ITEM name=\"sGrid\" kind=\"grid\"><GRID primary=\"Id\">"
                + "<COL id=\"Id\" monk=\"Welririx.Resources.Employee\" bind=\"Employee.EmployeeID\" type=\"Integer\"/>"
                + "<COL id=\"Number\" monk=\"Welririx.Resources.Employee\" bind=\"Employee.EmployeeNumber\" type=\"String\"/></GRID></ITEM></COMP></DATA>");
            VisualApplet applet;
            VisualApplet.GetAppletInstance(out applet, context).Assert();

            // Execute runs the rule by name with the list as its argument; the filled grid is then
            // read back from ControlValues under its control name.
            applet.Execute("PopulateSearchGridFromMap", list).Assert();

            GridState grid = (GridState)context.ControlValues["sGrid"];
            // Rows are sorted before comparing because their order is not tested; E002 and E005
            // are the numbers expected for keys 2 and 5.
            Assert.Equal(new object[] { "E002", "E005" }, grid.Rows.Select(r => r.Cells[1].Value).OrderBy(v => v).ToArray());
        }

        [Fact]
        public void AssertRecordCountStopsACappedSearchWithTooManyRows()
        {
            // The table holds exactly MaximumUnPagedLookups rows.
            DataTable table = new DataTable();
            table.Columns.Add("Code");
            for (int i = 0; i < ServerApplication.SysConfig.MaximumUnPagedLookups; i++)
                table.Rows.Add("C" + i);
            DataTablePager pager = new DataTablePager(table) { MaxRecords = ServerApplication.SysConfig.MaximumUnPagedLookups };

            // With the pager capped at that same count, the check fails with code 32024.
            Result res = SearchApplet.AssertRecordCount(pager);
            Assert.Equal(32024, res.Code);
            // Raising the cap to MaximumLookups makes the same table pass with Result.Success
            // itself.
            pager.MaxRecords = ServerApplication.SysConfig.MaximumLookups;
            Assert.Same(Result.Success, SearchApplet.AssertRecordCount(pager));
        }
    }
}
