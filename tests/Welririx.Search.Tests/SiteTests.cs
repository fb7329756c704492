/*
 * Drives the running site over HTTP as a user's browser would. Each test instance has its own
 * HttpClient with a cookie container, so a session lasts one test. Rule posts the fields the
 * client script sends: rule, source, applet ID from the URL, moniker and a DATA document of ITEMs.
 * It then parses the JSON commands in the answer. State, Column, Hidden and GridItem read the
 * grid's data-state and the hidden inputs from rendered HTML and turn them back into posted items,
 * so a test renders, searches and selects in a user's order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Search.Tests
{
    /// <summary>
    /// The jobs as a user runs them: requests to the site that the test command starts on
    /// 127.0.0.1:8080, one session a test, rule calls posted as the client script posts them.
    /// </summary>
    public class SiteTests
    {
        private const string Site = "http://127.0.0.1:8080/";
        private const string Employee = "Welririx.Resources.Employee";
        private static readonly JavaScriptSerializer Json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        /// <summary>
        /// The handler keeps cookies between calls, which is what holds the session across a test's
        /// requests.
        /// </summary>
        private readonly HttpClient m_http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Site) };

        private string Get(string path, HttpStatusCode status = HttpStatusCode.OK)
        {
            HttpResponseMessage answer = m_http.GetAsync(path).Result;
            Assert.Equal(status, answer.StatusCode);
            return answer.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Posts a rule with the items given; answers the commands.</summary>
        private List<Dictionary<string, object>> Rule(string path, string rule, string source, string monk, params string[] items)
        {
            // The applet ID is posted empty when the path has no apid, as for the example page.
            Match apid = Regex.Match(path, "apid=(\\w+)");
            var form = new FormUrlEncodedContent(new Dictionary<string, string> {
                { "__rule", rule }, { "__sorc", source }, { "__apid", apid.Success ? apid.Groups[1].Value : "" }, { "__monk", monk },
                { "__data", "<DATA><COMP id=\"form1\">" + string.Concat(items) + "</COMP></DATA>" } });
            string json = m_http.PostAsync(path, form).Result.Content.ReadAsStringAsync().Result;
            // The answer is expected to be an object whose commands entry is an array of objects,
            // each with a cmd key.
            return ((object[])((Dictionary<string, object>)Json.DeserializeObject(json))["commands"]).Cast<Dictionary<string, object>>().ToList();
        }

        private static string Edit(string name, string monk, string dest, string value, string format = "Unformatted")
        {
            return string.Format("<ITEM name=\"{0}\" monk=\"{1}\" dest=\"{2}\" kind=\"edit\" fmt=\"{3}\">{4}</ITEM>", name, monk, dest, format, value);
        }

        private static Dictionary<string, object> Command(List<Dictionary<string, object>> commands, string cmd)
        {
            Dictionary<string, object> found = commands.FirstOrDefault(c => (string)c["cmd"] == cmd);
            // On a miss, the failure message carries every command that did come back.
            Assert.True(found != null, cmd + " not in " + Json.Serialize(commands));
            return found;
        }

        /// <summary>The grid's state as the page renders it.</summary>
        private static Dictionary<string, object> State(string html, string grid)
        {
            // The ID must come before data-state in the same tag, and the attribute is
            // HTML-encoded JSON.
            Match state = Regex.Match(html, "id=\"" + grid + "\"[^>]*data-state=\"([^\"]*)\"");
            Assert.True(state.Success, grid + " not on the page");
            return (Dictionary<string, object>)Json.DeserializeObject(HttpUtility.HtmlDecode(state.Groups[1].Value));
        }

        private static List<string> Column(Dictionary<string, object> state, int column)
        {
            return ((object[])state["rows"]).Select(r => Convert.ToString(((object[])r)[column])).ToList();
        }

        /// <summary>The page's hidden boxes as the client posts them.</summary>
        private static string Hidden(string html)
        {
            // Every hidden edit input is reposted as an edit item with empty monk and dest, as the
            // client does.
            return string.Concat(Regex.Matches(html, "<input type=\"hidden\" id=\"(\\w+)\" data-kind=\"edit\"[^>]* value=\"([^\"]*)\">").Cast<Match>()
                .Select(m => Edit(m.Groups[1].Value, "", "", m.Groups[2].Value)));
        }

        /// <summary>The grid's ITEM as the client posts it, with a row selected.</summary>
        private static string GridItem(string name, Dictionary<string, object> state, int selected = -1)
        {
            // The sort is always posted ascending.
            string x = "<ITEM name=\"" + name + "\" kind=\"grid\"><GRID primary=\"" + state["primary"] + "\" asc=\"true\">";
            foreach (Dictionary<string, object> c in ((object[])state["columns"]).Cast<Dictionary<string, object>>())
                x += string.Format("<COL id=\"{0}\" monk=\"{1}\" bind=\"{2}\" type=\"{3}\" name=\"{4}\" hide=\"{5}\" upd=\"true\"/>",
                    c["id"], c["monk"], c["bind"], c["type"], c["name"], c["hide"].ToString().ToLower());
            if (selected >= 0)
                x += "<ROW kind=\"sel\">" + string.Concat(((object[])((object[])state["rows"])[selected]).Select(v => "<C>" + (v is bool ? v.ToString().ToLower() : Convert.ToString(v)) + "</C>")) + "</ROW>";
            return x + "</GRID></ITEM>";
        }

        /// <summary>The example opens a search through its applet; answers the URL it opened.</summary>
        private string Open(string rule, string source = "", string value = "")
        {
            Get("Example.aspx");
            // The source box picks the moniker and dest: the department code for txtDepartment,
            // the employee number for txtEmployee, otherwise the employee ID.
            var commands = Rule("Example.aspx", rule, "btn", "Welririx.Example.ExampleApplet", Edit(source, source == "txtDepartment" ? "Welririx.Resources.Department" : Employee,
                source == "txtDepartment" ? "Code" : source == "txtEmployee" ? "EmployeeNumber" : "EmployeeID", value));
            // A rule either opens a popup or navigates; either command carries the URL.
            Dictionary<string, object> open = commands.FirstOrDefault(c => (string)c["cmd"] == "open") ?? Command(commands, "go");
            return ((string)open["url"]).TrimStart('/');
        }

        [Fact]
        public void GenericSearchOpensPrefilledSearchesAndHandsTheSelectionBack()
        {
            string url = Open("FindEmployee", "txtEmployee", "E00%");
            Assert.StartsWith("GenericSearch.aspx?apid=", url);
            string page = Get(url);
            Assert.Contains("value=\"E00%\"", page);
            Dictionary<string, object> state = State(page, "sGrid");
            Assert.Equal(new[] { "E001", "E002", "E003", "E005", "E006" }, Column(state, 1)); // E004 has expired
            // criteria in UseSearchOrder, result columns in ShowSearchOrder
            int[] labels = new[] { ">Number<", ">Department<", ">Status<", ">Manager<", ">Hired<" }.Select(l => page.IndexOf(l)).ToArray();
            // Every label must be on the page, and each must appear after the one before it.
            Assert.True(labels.All(i => i > 0) && labels.SequenceEqual(labels.OrderBy(i => i)), string.Join(",", labels));
            Assert.Equal(new[] { "Number", "Department", "Status", "Manager", "Hired" },
                ((object[])state["columns"]).Cast<Dictionary<string, object>>().Skip(1).Take(5).Select(c => (string)c["name"]));

            // a wildcard along a three-level path; an empty box and a drop-down's "0" add no condition
            var commands = Rule(url, "PerformSearch", "SearchSearchButton", "Welririx.Search.SearchApplet", GridItem("sGrid", state), Hidden(page),
                Edit("SearchEdit_editbox8", Employee, "Contact.Identity.LastName", "Sm?th"),
                "<ITEM name=\"SearchCombo_editbox4\" monk=\"" + Employee + "\" dest=\"Status\" kind=\"combo\">0</ITEM>",
                Edit("SearchEdit_editbox2", Employee, "Department.Code", ""),
                "<ITEM name=\"ckEffectiveOnly\" kind=\"check\">true</ITEM>");
            // The search answers the new grid state in a grid command.
            state = (Dictionary<string, object>)Command(commands, "grid")["state"];
            Assert.Equal(new[] { "E001", "E002", "E006" }, Column(state, 1));

            // the selected row's number goes back to the example's box and the popup closes
            commands = Rule(url, "SelectRecord", "sGrid", "Welririx.Search.SearchApplet", GridItem("sGrid", state, 1), Hidden(page));
            // The close command carries commands meant for the opening page.
            var back = ((object[])Command(commands, "close")["commands"]).Cast<Dictionary<string, object>>().ToList();
            Assert.Equal("txtEmployee", Command(back, "value")["id"]);
            Assert.Equal("E002", Command(back, "value")["value"]);
        }

        [Fact]
        public void SystemSearchPopupPrefillsFromItsValueAndNeedsBindAndFamily()
        {
            const string popup = "GenericSystemSearch.aspx?sorc=box&monk=Welririx.Search.SearchApplet&cTable=Department&cVal=ENG";
            string page = Get(popup + "&cFam=Resources&cBind=Employee.Department.Code");
            Assert.Equal(new[] { "ENG" }, Column(State(page, "sGrid"), 0));
            // Without cBind the popup fails; without cFam it fails while loading the metadata
            // table.
            Assert.Contains("Bind string is invalid", Get(popup + "&cFam=Resources", HttpStatusCode.InternalServerError));
            Assert.Contains("Error loading metadata table", Get(popup + "&cBind=Employee.Department.Code", HttpStatusCode.InternalServerError));
        }

        [Fact]
        public void CustomSearchLoadsItsControlWithOptionsAndChecksItsRange()
        {
            string url = Open("CustomSearchOptions");
            // No source box is posted here, so the URL comes from the rule alone.
            Assert.StartsWith("CustomSearch.aspx?Path=Controls/EmployeeSearch.ascx&Title=Employee Search&apid=", url);
            string page = Get(url);
            Assert.Contains("<title>Employee Search</title>", page);
            Assert.Contains("\"name\":\"MultiSelect\"", page);
            Dictionary<string, object> state = State(page, "ctl00_Grid1");
            Assert.DoesNotContain("E004", Column(state, 1)); // expired employees left out
            Assert.Contains("B-100", Column(state, 7)); // the agency table joined

            var commands = Rule(url, "PerformSearch", "SearchSearchButton", "Welririx.Search.SearchApplet", GridItem("ctl00_Grid1", state), Hidden(page),
                "<ITEM name=\"ctl00_SearchRange_rngHired\" kind=\"range\" from=\"&gt;=\" to=\"&lt;=\">"
                + "<BOX name=\"ctl00_txtHiredFrom\" monk=\"" + Employee + "\" dest=\"HireDate\" fmt=\"Date\">not a date</BOX>"
                + "<BOX name=\"ctl00_txtHiredTo\" monk=\"" + Employee + "\" dest=\"HireDate\" fmt=\"Date\"></BOX></ITEM>");
            // Through the site, an unparsable date answers a message command rather than an error.
            Assert.Equal("The search range is not valid.", Command(commands, "message")["text"]);

            // With no Path in the query, the page answers a server error.
            Assert.Contains("No path found for custom control", Get("CustomSearch.aspx", HttpStatusCode.InternalServerError));
        }

        [Fact]
        public void GlobalCodeDefinitionSwapsTheCodeSearchIntoTheView()
        {
            Get("Example.aspx");
            // The swap command names the view to replace, the applet and the HTML to put there.
            var swap = Command(Rule("Example.aspx", "ShowCodes", "btnCodes", "Welririx.Example.ExampleApplet"), "swap");
            Assert.Equal("codeView", swap["id"]);
            Assert.Equal("Welririx.Search.SearchApplet", swap["monk"]);
            Assert.Equal(new[] { "ADM", "ENG", "FIN", "OPS" }, Column(State((string)swap["html"], "sGrid"), 0));
        }
            /// <summary>A user granted the edit right of the department codes alone.</summary>
        private class EditorOnly : IAccessUser
        {
            /// <summary>
            /// Each call returns a new provider.
            /// </summary>
            public CDBProvider UsersDefaultProvider { get { return new CDBProvider(); } }
            public CDBProvider GetProvider() { return UsersDefaultProvider; }
            /// <summary>
            /// Only this one access ID is granted, so the grid below allows editing alone.
            /// </summary>
            public bool HasAccess(int accessId) { return accessId == 102; }
        }

        [Fact]
        public void CodeGridOffersOnlyWhatTheUsersRightsAllow()
        {
            SchemaTable departments = null;
            new CDBProvider().GetSchemaLoader().GetTableInfo("Resources", "Department", out departments).Assert();
            System.Web.UI.Control form = new System.Web.UI.Control();
            // The page builder adds its controls to the given collection; the single Grid among
            // them is inspected.
            new GenericSearchPageBuilder { Table = departments, Controls = form.Controls, CurrentUser = new EditorOnly() }.CreateSearchPage();
            Grid grid = form.Controls.Cast<System.Web.UI.Control>().OfType<Grid>().Single();
            Assert.Equal(new[] { false, true, false }, new[] { grid.CanAdd, grid.CanEdit, grid.CanDelete });
        }
    }
}
