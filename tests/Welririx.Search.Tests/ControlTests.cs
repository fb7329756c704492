/*
 * Tests how the search's web controls read, fill and render values. PostedValues.Parse turns a
 * posted XML item into a typed value, a SearchRange or a GridState. A GridState is loaded from a
 * DataTable after its enumeration columns are checked. A drop-down is filled from an enumeration
 * bind, initial search values are sent to the controls whose bind they match, and an edit box
 * renders its HTML. Two nested classes give the tests what they need: Applet reaches a protected
 * check, and TestPage records the commands that controls send to their page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Xml.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Search.Service;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Search.Tests
{
    public class ControlTests
    {
        /// <summary>
        /// Moniker of the employee component used in these tests; its last segment, Employee, is
        /// the prefix that binds such as Employee.HireDate carry.
        /// </summary>
        private const string Employee = "Welririx.Resources.Employee";

        /// <summary>
        /// Subclassed only to make the protected CheckForGridEnumerations callable here; it adds no
        /// behavior.
        /// </summary>
        private class Applet : SearchApplet
        {
            public Result Enumerations(GridState state, DataTable table) { return CheckForGridEnumerations(state, table); }
        }

        /// <summary>
        /// Page implementing IWelririxPage that keeps each CmdSetControlValue in Sent instead of
        /// sending it, so a test can read what the controls put out.
        /// </summary>
        private class TestPage : System.Web.UI.Page, IWelririxPage
        {
            public readonly List<CmdSetControlValue> Sent = new List<CmdSetControlValue>();
            /// <summary>
            /// Returns Result.Success so the sending control sees the command as accepted.
            /// </summary>
            public Result AddCommand(CmdSetControlValue cmd) { Sent.Add(cmd); return Result.Success; }
        }

        /// <summary>
        /// Reads one ITEM element the way a posted form item is read; the type of the result
        /// depends on its kind and fmt attributes.
        /// </summary>
        private static object Parse(string xml) { return PostedValues.Parse(XElement.Parse(xml)); }

        [Fact]
        public void PostedValuesAreTypedByKindAndFormat()
        {
            // fmt chooses the .NET type: LocaleLongDate gives a DateTime even from ISO text, Int
            // an int, Currency a decimal.
            Assert.Equal(new DateTime(2020, 1, 31), Parse("<ITEM kind='edit' fmt='LocaleLongDate'>2020-01-31</ITEM>"));
            Assert.Equal(42, Parse("<ITEM kind='edit' fmt='Int'>42</ITEM>"));
            Assert.Equal(1.5m, Parse("<ITEM kind='edit' fmt='Currency'>1.5</ITEM>"));
            // Text that does not parse under its format is returned as the posted string rather
            // than failing, so a wildcard like 4% is kept.
            Assert.Equal("4%", Parse("<ITEM kind='edit' fmt='Int'>4%</ITEM>"));
            // Empty text under a Date format yields the empty string, not null or a default date.
            Assert.Equal("", Parse("<ITEM kind='edit' fmt='Date'></ITEM>"));
            Assert.Equal(true, Parse("<ITEM kind='check'>true</ITEM>"));
            Assert.Equal("L", Parse("<ITEM kind='combo'>L</ITEM>"));

            // A range becomes a SearchRange whose from and to attributes hold the XML-escaped
            // operators; each BOX becomes an EditBox, and its dest is joined to the moniker's
            // component, so dest HireDate under the Employee moniker reads back as bind
            // Employee.HireDate.
            SearchRange range = (SearchRange)Parse("<ITEM kind='range' from='&gt;=' to='&lt;'><BOX name='from' monk='" + Employee
                + "' dest='HireDate' fmt='Date'>2020-01-01</BOX><BOX name='to' monk='" + Employee + "' dest='HireDate' fmt='Date'>2021-01-01</BOX></ITEM>");
            Assert.Equal(">=", range.FromControlOperation);
            Assert.Equal("<", range.ToControlOperation);
            Assert.Equal(new[] { "from", "to" }, range.Items.Cast<EditBox>().Select(b => b.ID));
            Assert.Equal("2021-01-01", range.Items[1].Text);
            Assert.Equal(Employee, range.Items[1].Moniker);
            Assert.Equal("Employee.HireDate", range.Items[1].Bind);
            Assert.Equal(EditBox.TextFormats.Date, range.Items[1].FormatType);

            // A grid becomes a GridState: COL elements define the columns in order, SORT names the
            // sort columns, ROW kind sel, add and upd fill SelectedRows, AddedRows and
            // UpdatedRows, and each DEL gives a deleted key.
            GridState grid = (GridState)Parse("<ITEM kind='grid'><GRID primary='PrimaryColumn' asc='true' size='20'>"
                + "<COL id='PrimaryColumn' monk='" + Employee + "' bind='Employee.EmployeeID' type='Integer' upd='false'/>"
                + "<COL id='hired' monk='" + Employee + "' bind='Employee.HireDate' type='Date' upd='true'/><SORT>hired</SORT>"
                + "<ROW kind='sel'><C>7</C><C>2020-03-01</C></ROW><ROW kind='add'><C>9</C><C></C></ROW><ROW kind='upd'><C>8</C><C>x</C></ROW>"
                + "<DEL>5</DEL></GRID></ITEM>");
            Assert.True(grid.SortAscending);
            Assert.Equal("hired", grid.SortColumns.Single().Name);
            // Column lookup by ID ignores case, so HIRED finds hired, and a cell points at the
            // same GridColumn object that the grid holds.
            Assert.Same(grid.Columns["HIRED"], grid.SelectedRows.Single().Cells[1].Column);
            // Cells are typed by their column: Integer gives int and Date gives DateTime, while an
            // empty Date cell and the unparseable x stay strings.
            Assert.Equal(new object[] { 7, new DateTime(2020, 3, 1) }, grid.SelectedRows[0].Cells.Select(c => c.Value));
            Assert.Equal(new object[] { 9, "" }, grid.AddedRows.Single().Cells.Select(c => c.Value));
            Assert.Equal(new object[] { 8, "x" }, grid.UpdatedRows.Single().Cells.Select(c => c.Value));
            // The deleted key comes back as the int 5, matching the Integer primary column.
            Assert.Equal(new object[] { 5 }, grid.DeletedKeys);
            Assert.False(grid.Columns[0].CanUpdate);
        }

        [Fact]
        public void LoadedRowsAreTypedWithEnumerationNamesAndFlags()
        {
            // The table's column names (col0...) differ from the grid's column IDs (c0...); only
            // each caption, the bind upper-cased, ties a table column to its grid column.
            GridState state = new GridState();
            string[] binds = { "Employee.EmployeeID", "Employee.HireDate", "Employee.Status", "Employee.IsManager", "Employee.Rate", "Employee.Phone" };
            DataType[] types = { DataType.Integer, DataType.Date, DataType.Enumeration, DataType.Boolean, DataType.Currency, DataType.String };
            // Enumeration and Boolean values are stored as one-letter strings, which loading has
            // to map.
            Type[] stored = { typeof(int), typeof(DateTime), typeof(string), typeof(string), typeof(decimal), typeof(string) };
            DataTable table = new DataTable();
            for (int i = 0; i < binds.Length; i++)
            {
                state.Columns.Add(new GridColumn { ID = "c" + i, Moniker = Employee, Bind = binds[i], DataType = types[i] });
                table.Columns.Add(new DataColumn("col" + i, stored[i]) { Caption = binds[i].ToUpperInvariant() });
            }
            // DBNull in the String column comes out as the empty string in the expected row.
            table.Rows.Add(7, new DateTime(2020, 3, 1), "L", "Y", 12.5m, DBNull.Value);

            // The enumeration check runs before AddData; the expected row shows the code L loaded
            // as OnLeave and Y as true. Assert throws with the given message if either step fails.
            new Applet().Enumerations(state, table).Assert("enumerations");
            state.AddData(new DataTablePager(table), false, true).Assert("rows");

            Assert.Equal(new object[] { 7, new DateTime(2020, 3, 1), "OnLeave", true, 12.5m, "" }, state.Rows.Single().Cells.Select(c => c.Value));
            // Loading rows marks the state as changed.
            Assert.True(state.Changed);
            // ToClient gives a dictionary whose rows entry is an array of row arrays; the DateTime
            // cell is sent as the string 2020-03-01.
            object[] sent = (object[])((object[])((Dictionary<string, object>)state.ToClient())["rows"])[0];
            Assert.Equal("2020-03-01", sent[1]);
        }

        [Fact]
        public void DropDownListsAnEnumerationAndRefusesAPlainBind()
        {
            // ListBindEnum names an enumeration; Initialize fills Items with each name as Text and
            // each code as Value.
            DropDownBox combo = new DropDownBox { Moniker = Employee, ListBindEnum = "Employee.Status" };
            Assert.True(combo.Initialize().IsSuccess);
            // The items are sorted before comparing, so their order is not tested.
            Assert.Equal(new[] { "Active=A", "Inactive=I", "OnLeave=L" }, combo.Items.Select(i => i.Text + "=" + i.Value).OrderBy(s => s));
            // A bind that is not an enumeration, EmployeeNumber, makes Initialize return a failure
            // with code 32020 instead of throwing.
            Assert.Equal(32020, new DropDownBox { Moniker = Employee, ListBindEnum = "Employee.EmployeeNumber" }.Initialize().Code);
        }

        [Fact]
        public void InitialValuesGoIntoTheControlsOfTheirBind()
        {
            // The TestPage has to be an ancestor of the controls so that their commands land in
            // Sent.
            TestPage page = new TestPage();
            Control form = new Control();
            page.Controls.Add(form);
            SearchRange range = new SearchRange { ID = "hired" };
            range.Controls.Add(new EditBox { ID = "from", Moniker = Employee, Bind = "Employee.HireDate" });
            range.Controls.Add(new EditBox { ID = "to", Moniker = Employee, Bind = "Employee.HireDate" });
            form.Controls.Add(new EditBox { ID = "number", Moniker = Employee, Bind = "Employee.EmployeeNumber" });
            form.Controls.Add(new CheckBox { ID = "manager", Moniker = Employee, Bind = "Employee.IsManager" });
            form.Controls.Add(range);
            // The top-level criterion is EmployeeNumber equal to E-1; a nested collection holds
            // HireDate less than 2021-01-01.
            DBOperativeCollection values = new DBOperativeCollection { new IDOperativeByCommonID("Welririx.Resources", "Employee.EmployeeNumber", ComparisonOperator.Equals, "E-1") };
            values.Add(new DBOperativeCollection { new IDOperativeByCommonID("Welririx.Resources", "Employee.HireDate", ComparisonOperator.LessThan, new DateTime(2021, 1, 1)) });

            SearchUIService.InitializeControlsForSearching(form, values);

            // Only two commands go out: E-1 to the ID SearchEdit_number, derived from the box
            // number, and the LessThan date as ISO text to the range's to box; the check box and
            // the from box get nothing.
            Assert.Equal(new[] { "SearchEdit_number=E-1", "to=2021-01-01" }, page.Sent.Select(c => c.ControlId + "=" + c.Value));
        }

        [Fact]
        public void EditBoxRendersAtItsPlaceWithTheForeignKeyPopupAndHiddenStillPosts()
        {
            EditBox box = new EditBox { ID = "dept", Moniker = Employee, Bind = "Employee.Department.Code", LabelText = "Department", HasPopupButton = true,
                Text = "ENG", DontClear = true, Left = "10", Top = "30", Width = 200, LabelOffset = System.Web.UI.WebControls.Unit.Pixel(80) };
            // The markup is decoded so that the ampersands in the popup URL can be compared as
            // plain text.
            string html = HttpUtility.HtmlDecode(Render(box));
            Assert.Contains("position:absolute;", html);
            Assert.Contains("left:10px;", html);
            // data-dest is the bind without its component prefix, DontClear renders as data-keep
            // 1, and an unset format renders as Unformatted.
            Assert.Contains("id=\"dept\" data-kind=\"edit\" data-monk=\"" + Employee + "\" data-dest=\"Department.Code\" data-fmt=\"Unformatted\" data-keep=\"1\" value=\"ENG\"", html);
            // Width 200 minus LabelOffset 80 gives the input's 120px.
            Assert.Contains("width:120px", html);
            // The popup URL carries the box ID as sorc, the search applet's moniker, and cFam
            // Resources with cTable Department taken from the bind Employee.Department.Code.
            Assert.Contains("data-popup=\"GenericSystemSearch.aspx?sorc=dept&monk=Welririx.Search.SearchApplet&cFam=Resources&cTable=Department&cBind=Employee.Department.Code\"", html);

            // Even when invisible, the box renders a hidden input with its id and data-kind, so
            // its value still posts.
            box.Visible = false;
            Assert.StartsWith("<input type=\"hidden\" id=\"dept\" data-kind=\"edit\"", Render(box));
        }

        /// <summary>
        /// Renders any control to a string through an HtmlTextWriter, without a request.
        /// </summary>
        private static string Render(Control control)
        {
            StringWriter text = new StringWriter();
            control.RenderControl(new HtmlTextWriter(text));
            return text.ToString();
        }
    }
}
