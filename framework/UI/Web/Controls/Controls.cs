using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Configuration;
using Welririx.Core.Data;
using Welririx.Core.Security;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// A control the search reads criteria from: its ID carries the kind's prefix, it fills
    /// itself on Initialize and answers the commands that put an operative's value into it.
    /// </summary>
    public interface ISearchableControl
    {
        string SearchPrefix { get; }
        string ID { get; set; }
        Result Initialize();
        IList<CmdSetControlValue> SetInitialValue(IDOperativeByCommonID op);
    }

    /// <summary>
    /// A control with a label beside its box.
    /// </summary>
    public interface IControlSize
    {
        int LabelTextLength { get; }
        Unit Width { get; set; }
        Unit LabelOffset { set; }
    }

    /// <summary>
    /// A text box with its label; posted even when hidden. Width counts the label too.
    /// </summary>
    public class EditBox : WebControl, ISearchableControl, IControlSize
    {
        public enum TextFormats
        {
            Unformatted,
            Date,
            PlainDate,
            DisplayDate,
            LocaleLongDate,
            DateTime,
            Time,
            Currency,
            Double,
            Int,
            WholeNumber
        }

        public EditBox()
        {
            Height = Unit.Pixel(22);
        }

        public string SearchPrefix { get { return "SearchEdit_"; } }
        public string Text { get; set; }
        public bool DontClear { get; set; }
        public bool PrintWhenNull { get; set; }
        public string Moniker { get; set; }
        public string Bind { get; set; }
        public int MaxLength { get; set; }
        public string LabelText { get; set; }
        public bool HasPopupButton { get; set; }
        public string Left { get { return Style["LEFT"]; } set { Style["LEFT"] = value; } }
        public string Top { get { return Style["TOP"]; } set { Style["TOP"] = value; } }
        public bool ConvertNullRecs { get; set; }
        public TextFormats FormatType { get; set; }
        public int LabelTextLength { get { return LabelText == null ? 0 : LabelText.Length; } }
        public Unit LabelOffset { get; set; }

        public Result Initialize() { return Result.Success; }

        /// <summary>
        /// A box of a range leaves the value to its range.
        /// </summary>
        public IList<CmdSetControlValue> SetInitialValue(IDOperativeByCommonID op) { return Html.Initial(this, Parent is SearchRange ? null : Bind, op); }

        /// <summary>
        /// Renders even when not visible, as a hidden input, so that its value is posted; a user
        /// cannot clear it, so Clear keeps it.
        /// </summary>
        public override void RenderControl(HtmlTextWriter writer)
        {
            Render(writer);
        }

        protected override void Render(HtmlTextWriter w)
        {
            string input = Html.Value(this, "edit", Moniker, Bind) + Html.A("data-fmt", FormatType) + Html.A("data-keep", DontClear || !Visible ? "1" : null) + Html.A("value", Text);
            if (!Visible)
            {
                w.Write("<input type=\"hidden\"" + input + ">");
                return;
            }
            double offset = LabelOffset.IsEmpty ? LabelTextLength * 9 : LabelOffset.Value;
            w.Write("<span" + Html.A("style", Html.Css(this)) + ">" + Html.Label(ClientID, LabelText, offset));
            w.Write("<input type=\"text\"" + input + Html.A("maxlength", MaxLength > 0 ? (object)MaxLength : null)
                + Html.A("style", Width.IsEmpty ? null : "width:" + (Width.Value - offset) + "px") + ">");
            if (HasPopupButton && Bind != null && Bind.Split('.').Length > 2)
                w.Write("<button type=\"button\"" + Html.A("data-for", ClientID) + Html.A("data-popup", PopupUrl()) + ">&hellip;</button>");
            w.Write("</span>");
        }

        /// <summary>
        /// The system search of the table that the foreign-key bind (less its last part) reaches;
        /// the client adds the value and the page's applet.
        /// </summary>
        private string PopupUrl()
        {
            string path = Bind.Substring(0, Bind.LastIndexOf('.'));
            CDBSchema schema = null;
            SchemaTable table = null;
            ServerApplication.GetSchemaLoader(UserSecurityService.CurrentUser.UsersDefaultProvider)
                .GenerateSchemaByCommonID(Welririx.Core.Business.Moniker.GetFamilyName(Moniker), path, ref schema).Assert("No schema for " + Bind);
            schema.GetTableByQualifiedPath(path, ref table).Assert("No table for " + Bind);
            return "GenericSystemSearch.aspx?sorc=" + HttpUtility.UrlEncode(ClientID) + "&monk=Welririx.Search.SearchApplet&cFam="
                + HttpUtility.UrlEncode(table.ProductFamily) + "&cTable=" + HttpUtility.UrlEncode(table.CommonID) + "&cBind=" + HttpUtility.UrlEncode(Bind);
        }
    }

    public class CheckBox : WebControl, ISearchableControl
    {
        public string SearchPrefix { get { return "SearchCheck_"; } }
        public bool PrintWhenUnchecked { get; set; }
        public string Moniker { get; set; }
        public string Bind { get; set; }
        public string Text { get; set; }
        public bool Checked { get; set; }

        public Result Initialize() { return Result.Success; }

        public IList<CmdSetControlValue> SetInitialValue(IDOperativeByCommonID op) { return Html.Initial(this, Bind, op); }

        protected override void Render(HtmlTextWriter w)
        {
            w.Write("<span" + Html.A("style", Html.Css(this)) + "><input type=\"checkbox\"" + Html.Value(this, "check", Moniker, Bind)
                + (Checked ? " checked" : "") + "><label" + Html.A("for", ClientID) + ">" + HttpUtility.HtmlEncode(Text) + "</label></span>");
        }
    }

    public class DropDownItem
    {
        public DropDownItem(string text, string value, string description)
        {
            Text = text;
            Value = value;
            Description = description;
        }

        public string Text { get; private set; }
        public string Value { get; private set; }
        public string Description { get; private set; }
    }

    public class DropDownItemCollection : List<DropDownItem>
    {
        public new void Sort()
        {
            Sort((a, b) => string.Compare(a.Text, b.Text, StringComparison.CurrentCultureIgnoreCase));
        }
    }

    /// <summary>
    /// A list of the names of an enumeration; its value is the selected code.
    /// </summary>
    public class DropDownBox : WebControl, ISearchableControl
    {
        private readonly DropDownItemCollection m_items = new DropDownItemCollection();

        public string SearchPrefix { get { return "SearchCombo_"; } }
        public string Moniker { get; set; }
        public string ListBindEnum { get; set; }
        public string Bind { get; set; }
        public string LabelText { get; set; }
        public Unit LabelOffset { get; set; }
        public DropDownItemCollection Items { get { return m_items; } }
        public DropDownItem NoneValue { get; set; }
        /// <summary>The item shown selected; -1 (the default) shows an empty choice first.</summary>
        public int SelectedIndex { get; set; } = -1;

        /// <summary>
        /// Adds an item per name of the enumeration of ListBindEnum, valued by its code: the
        /// character of a character enumeration, else the number. Fails with 32020 on a bind that
        /// is no enumeration.
        /// </summary>
        public Result Initialize()
        {
            Type type = null;
            bool isChar = false;
            if (EnumerationUtil.GetEnumerationTypeInfo(Moniker, ListBindEnum, ref type, ref isChar).HasFailed)
                return new Result(32020, ResultSeverity.Error, ListBindEnum + " of " + Moniker + " is no enumeration");
            foreach (object value in Enum.GetValues(type))
            {
                long code = Convert.ToInt64(value);
                Items.Add(new DropDownItem(Enum.GetName(type, value), isChar ? ((char)code).ToString() : code.ToString(CultureInfo.InvariantCulture), null));
            }
            return Result.Success;
        }

        public IList<CmdSetControlValue> SetInitialValue(IDOperativeByCommonID op) { return Html.Initial(this, Bind, op); }

        protected override void Render(HtmlTextWriter w)
        {
            double offset = LabelOffset.IsEmpty ? (LabelText ?? "").Length * 9 : LabelOffset.Value;
            w.Write("<span" + Html.A("style", Html.Css(this)) + ">" + Html.Label(ClientID, LabelText, offset) + "<select" + Html.Value(this, "combo", Moniker, Bind)
                + Html.A("style", Width.IsEmpty ? null : "width:" + (Width.Value - offset) + "px") + ">");
            if (SelectedIndex < 0)
                w.Write("<option value=\"\" selected></option>");
            for (int i = 0; i < Items.Count; i++)
                w.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(Items[i].Value) + "\"" + (i == SelectedIndex ? " selected" : "") + ">" + HttpUtility.HtmlEncode(Items[i].Text) + "</option>");
            w.Write("</select></span>");
        }
    }

    /// <summary>
    /// The two edit boxes of a range, from and to.
    /// </summary>
    public class SearchRangeItemCollection : IEnumerable
    {
        private readonly List<EditBox> m_boxes;

        /// <summary>The range's edit boxes among its children (markup adds text between them).</summary>
        internal SearchRangeItemCollection(ControlCollection controls)
        {
            m_boxes = controls.OfType<EditBox>().ToList();
        }

        public int Count { get { return m_boxes.Count; } }

        public EditBox this[int index] { get { return m_boxes[index]; } }

        public IEnumerator GetEnumerator()
        {
            return m_boxes.GetEnumerator();
        }
    }

    /// <summary>
    /// A range criterion: two edit boxes, each with its comparison operator.
    /// </summary>
    [ParseChildren(false)]
    public class SearchRange : WebControl, ISearchableControl
    {
        public string SearchPrefix { get { return "SearchRange_"; } }
        public SearchRangeItemCollection Items { get { return new SearchRangeItemCollection(Controls); } }
        public string FromControlOperation { get; set; }
        public string ToControlOperation { get; set; }

        public Result Initialize() { return Result.Success; }

        /// <summary>
        /// An upper bound goes into the to box, any other operative into the from box.
        /// </summary>
        public IList<CmdSetControlValue> SetInitialValue(IDOperativeByCommonID op)
        {
            EditBox box = Items[op.Comparison == ComparisonOperator.LessThan || op.Comparison == ComparisonOperator.LessThanOrEqual ? 1 : 0];
            return Html.Initial(box, box.Bind, op);
        }

        protected override void Render(HtmlTextWriter w)
        {
            w.Write("<div" + Html.Value(this, "range", null, null) + Html.A("data-from", FromControlOperation) + Html.A("data-to", ToControlOperation) + Html.A("style", Html.Css(this)) + ">");
            RenderChildren(w);
            w.Write("</div>");
        }
    }

    /// <summary>
    /// The size and title of a custom search window.
    /// </summary>
    public class SearchGridLayout : WebControl
    {
        public string SearchTitle { get; set; }

        protected override void Render(HtmlTextWriter w)
        {
            RenderChildren(w);
        }
    }

    public class GroupBox : WebControl
    {
        public string GroupBoxTitle { get; set; }
        public bool FollowsRightEdge { get; set; }
        public bool HasHeader { get; set; }

        protected override void Render(HtmlTextWriter w)
        {
            w.Write("<fieldset" + Html.A("id", ClientID) + Html.A("style", "margin:0;" + Html.Css(this) + (FollowsRightEdge ? "right:0;" : "")) + ">");
            if (!string.IsNullOrEmpty(GroupBoxTitle))
                w.Write("<legend>" + HttpUtility.HtmlEncode(GroupBoxTitle) + "</legend>");
            RenderChildren(w);
            w.Write("</fieldset>");
        }
    }

    public class Button : WebControl
    {
        /// <summary>
        /// The buttons the framework knows; the upper-case names are aliases.
        /// </summary>
        public enum PredefinedButtons
        {
            Select,
            SELECT = Select,
            Search,
            SEARCH = Search,
            Cancel,
            CANCEL = Cancel,
            ClearFields,
            CLEAR = ClearFields,
            Separator,
            SPACER = Separator,
            PRINT,
            Wildcard
        }

        private static readonly string[] Labels = { "Select", "Search", "Cancel", "Clear", "", "Print", "Wildcard %" };

        public string ClickRuleId { get; set; }
        public PredefinedButtons PredefinedType { get; set; }
        public bool ValidatesPageControls { get; set; }

        protected override void Render(HtmlTextWriter w)
        {
            if (PredefinedType == PredefinedButtons.Separator)
                w.Write("<span style=\"display:inline-block;width:16px\"></span>");
            else
                w.Write("<button type=\"button\"" + Html.A("id", ClientID) + Html.A("data-rule", ClickRuleId) + Html.A("data-type", PredefinedType) + ">" + Labels[(int)PredefinedType] + "</button>");
        }
    }

    /// <summary>
    /// A bar of buttons; without a TOP it stays at the bottom of the window.
    /// </summary>
    public class NavigationBar : WebControl
    {
        public void AddButton(Button button)
        {
            Controls.Add(button);
        }

        public IEnumerable Items { get { return Controls; } }

        protected override void Render(HtmlTextWriter w)
        {
            w.Write("<div class=\"wx-nav\"" + Html.A("id", ClientID)
                + Html.A("style", Style["TOP"] == null ? "position:fixed;left:0;right:0;bottom:0" : Html.Css(this)) + ">");
            RenderChildren(w);
            w.Write("</div>");
        }
    }

    public enum DataType
    {
        String,
        Enumeration,
        Boolean,
        Date,
        Currency,
        Double,
        Integer
    }

    public enum GridColumnSortMethod
    {
        AlphaCaseInSensitive
    }

    public class GridColumn : WebControl
    {
        public GridColumn()
        {
            CanUpdate = true;
        }

        public string Moniker { get; set; }
        public string Bind { get; set; }
        public DataType DataType { get; set; }
        public EditBox.TextFormats Format { get; set; }
        public string DisplayName { get; set; }
        public string InternalColumnID { get; set; }
        public int MaxSize { get; set; }
        public bool HideAlways { get; set; }
        public bool CanUpdate { get; set; }
        public bool Required { get; set; }
        public bool HasPopup { get; set; }
        public GridColumnSortMethod SortMethod { get; set; }
    }

    public class GridColumnCollection : List<GridColumn>
    {
        public GridColumn this[string name]
        {
            get { return Find(c => string.Equals(c.ID, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public class SortColumn
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A grid of rows, with its columns and the state the client posts back. The client draws
    /// it again from the state it carries.
    /// </summary>
    [ParseChildren(false)]
    public class Grid : WebControl
    {
        private const int PageRows = 20;
        private readonly GridState m_state = new GridState();

        public bool SendSelectedRow { get; set; }
        public bool UseBindForId { get; set; }
        public bool NoDistinct { get; set; }
        public bool CanSort { get; set; }
        public string OnDoubleClickRuleId { get; set; }
        public bool CanPage { get { return m_state.PageSize > 0; } set { m_state.PageSize = value ? PageRows : 0; } }
        public bool FollowsBottomEdge { get; set; }
        public string Title { get; set; }
        public bool CanAdd { get; set; }
        public bool CanEdit { get; set; }
        public bool CanDelete { get; set; }
        public bool CanBulkPaste { get; set; }
        public string OnRowAddRuleId { get; set; }
        public string OnRowDeleteRuleId { get; set; }
        public string OnRowChangeRuleId { get; set; }
        public GridColumnCollection Columns { get { return m_state.Columns; } }
        public string KeyColumn { get { return m_state.PrimaryColumn; } set { m_state.PrimaryColumn = value; } }
        public GridState State { get { return m_state; } }

        /// <summary>
        /// The column the rows are sorted on, ascending.
        /// </summary>
        public string SortColumn
        {
            get { return m_state.SortColumns.Select(s => s.Name).FirstOrDefault(); }
            set
            {
                m_state.SortColumns.Clear();
                m_state.SortColumns.Add(new SortColumn { Name = value });
                m_state.SortAscending = true;
            }
        }

        /// <summary>
        /// Takes the GridColumns declared inside the grid into its columns and gives every column
        /// without an ID one made from its Bind.
        /// </summary>
        public Result ExpandColumns()
        {
            foreach (GridColumn column in Controls.OfType<GridColumn>().Where(c => !Columns.Contains(c)).ToList())
                Columns.Add(column);
            foreach (GridColumn column in Columns.Where(c => string.IsNullOrEmpty(c.ID)))
                column.ID = column.Bind.Replace('.', '_');
            return Result.Success;
        }

        protected override void Render(HtmlTextWriter w)
        {
            w.Write("<div" + Html.Value(this, "grid", null, m_state.Bind) + Html.A("data-state", new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(m_state.ToClient()))
                + Html.A("data-title", Title) + Html.A("data-sort", CanSort ? "1" : null) + Html.A("data-bottom", FollowsBottomEdge ? "1" : null)
                + Html.A("data-dbl", OnDoubleClickRuleId) + Html.A("data-add", CanAdd ? OnRowAddRuleId : null)
                + Html.A("data-edit", CanEdit ? OnRowChangeRuleId : null) + Html.A("data-del", CanDelete ? OnRowDeleteRuleId : null)
                + Html.A("style", Html.Css(this) + "overflow:auto;") + "><table><tr>");
            List<GridColumn> shown = Columns.Where(c => !c.HideAlways).ToList();
            foreach (GridColumn column in shown)
                w.Write("<th>" + HttpUtility.HtmlEncode(column.DisplayName ?? column.ID) + "</th>");
            w.Write("</tr>");
            foreach (GridState.GridRow row in m_state.Rows ?? new List<GridState.GridRow>())
                w.Write("<tr>" + string.Concat(row.Cells.Where(c => shown.Contains(c.Column)).Select(c => "<td>" + HttpUtility.HtmlEncode(PostedValues.Text(c.Value)) + "</td>")) + "</tr>");
            w.Write("</table></div>");
        }
    }

    public class ServerControlUtils
    {
        /// <summary>
        /// The first visible edit box, check box or drop-down under ctrl, depth first.
        /// </summary>
        public static Result FindFirstTabControl(Control ctrl, ref Control first)
        {
            foreach (Control child in ctrl.Controls)
            {
                if (first != null)
                    break;
                if ((child is EditBox || child is CheckBox || child is DropDownBox) && child.Visible)
                    first = child;
                else
                    FindFirstTabControl(child, ref first);
            }
            return Result.Success;
        }
    }

    /// <summary>
    /// Pieces of the controls' HTML.
    /// </summary>
    internal static class Html
    {
        /// <summary>
        /// The attribute, encoded; nothing when the value is null or empty.
        /// </summary>
        internal static string A(string name, object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return string.IsNullOrEmpty(text) ? "" : " " + name + "=\"" + HttpUtility.HtmlAttributeEncode(text) + "\"";
        }

        /// <summary>
        /// The attributes of a control that holds a value: id, kind, moniker and bind less its
        /// first part.
        /// </summary>
        internal static string Value(Control c, string kind, string moniker, string bind)
        {
            return A("id", c.ClientID) + A("data-kind", kind) + A("data-monk", moniker) + A("data-dest", bind == null ? null : bind.Substring(bind.IndexOf('.') + 1));
        }

        internal static string Label(string forId, string text, double width)
        {
            return string.IsNullOrEmpty(text) ? "" : "<label" + A("for", forId) + A("style", "display:inline-block;width:" + width + "px") + ">" + HttpUtility.HtmlEncode(text) + "</label>";
        }

        /// <summary>
        /// The style: on one line, its entries (numbers in pixels), absolute when placed by LEFT
        /// or TOP, and the width and height.
        /// </summary>
        internal static string Css(WebControl c)
        {
            StringBuilder css = new StringBuilder("white-space:nowrap;");
            double number;
            foreach (string key in c.Style.Keys)
            {
                string value = c.Style[key];
                css.Append(key.ToLowerInvariant()).Append(':').Append(value)
                    .Append(double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? "px;" : ";");
            }
            if ((c.Style["LEFT"] != null || c.Style["TOP"] != null) && c.Style["POSITION"] == null)
                css.Insert(0, "position:absolute;");
            if (!c.Width.IsEmpty)
                css.Append("width:").Append(c.Width.ToString(CultureInfo.InvariantCulture)).Append(';');
            if (!c.Height.IsEmpty)
                css.Append("height:").Append(c.Height.ToString(CultureInfo.InvariantCulture)).Append(';');
            return css.ToString();
        }

        /// <summary>
        /// The command that puts the operative's value into the control when its bind is the
        /// operative's; none otherwise.
        /// </summary>
        internal static IList<CmdSetControlValue> Initial(Control c, string bind, IDOperativeByCommonID op)
        {
            List<CmdSetControlValue> commands = new List<CmdSetControlValue>();
            if (bind != null && bind == op.QualifiedCommonID)
                commands.Add(new CmdSetControlValue(c.ClientID, PostedValues.Text(op.Value)));
            return commands;
        }
    }
}
