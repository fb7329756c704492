using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Data;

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

        public Result Initialize() { throw new NotImplementedException("[runtime]"); }

        public IList<CmdSetControlValue> SetInitialValue(IDOperativeByCommonID op) { throw new NotImplementedException("[runtime]"); }
    }

    public class CheckBox : WebControl, ISearchableControl
    {
        public string SearchPrefix { get { return "SearchCheck_"; } }
        public bool PrintWhenUnchecked { get; set; }
        public string Moniker { get; set; }
        public string Bind { get; set; }
        public string Text { get; set; }
        public bool Checked { get; set; }

        public Result Initialize() { throw new NotImplementedException("[runtime]"); }

        public IList<CmdSetControlValue> SetInitialValue(IDOperativeByCommonID op) { throw new NotImplementedException("[runtime]"); }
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
        public int SelectedIndex { get; set; }

        public Result Initialize() { throw new NotImplementedException("[runtime]"); }

        public IList<CmdSetControlValue> SetInitialValue(IDOperativeByCommonID op) { throw new NotImplementedException("[runtime]"); }
    }

    /// <summary>
    /// The two edit boxes of a range, from and to.
    /// </summary>
    public class SearchRangeItemCollection : IEnumerable
    {
        private readonly ControlCollection m_controls;

        internal SearchRangeItemCollection(ControlCollection controls)
        {
            m_controls = controls;
        }

        public int Count { get { return m_controls.Count; } }

        public EditBox this[int index] { get { return (EditBox)m_controls[index]; } }

        public IEnumerator GetEnumerator()
        {
            return m_controls.GetEnumerator();
        }
    }

    /// <summary>
    /// A range criterion: two edit boxes, each with its comparison operator.
    /// </summary>
    public class SearchRange : WebControl, ISearchableControl
    {
        public string SearchPrefix { get { return "SearchRange_"; } }
        public SearchRangeItemCollection Items { get { return new SearchRangeItemCollection(Controls); } }
        public string FromControlOperation { get; set; }
        public string ToControlOperation { get; set; }

        public Result Initialize() { throw new NotImplementedException("[runtime]"); }

        public IList<CmdSetControlValue> SetInitialValue(IDOperativeByCommonID op) { throw new NotImplementedException("[runtime]"); }
    }

    /// <summary>
    /// The size and title of a custom search window.
    /// </summary>
    public class SearchGridLayout : WebControl
    {
        public string SearchTitle { get; set; }
    }

    public class GroupBox : WebControl
    {
        public string GroupBoxTitle { get; set; }
        public bool FollowsRightEdge { get; set; }
        public bool HasHeader { get; set; }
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

        public string ClickRuleId { get; set; }
        public PredefinedButtons PredefinedType { get; set; }
        public bool ValidatesPageControls { get; set; }
    }

    public class NavigationBar : WebControl
    {
        public void AddButton(Button button)
        {
            Controls.Add(button);
        }

        public IEnumerable Items { get { return Controls; } }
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
    /// A grid of rows, with its columns and the state the client posts back.
    /// </summary>
    public class Grid : WebControl
    {
        private readonly GridState m_state = new GridState();

        public bool SendSelectedRow { get; set; }
        public bool UseBindForId { get; set; }
        public bool NoDistinct { get; set; }
        public bool CanSort { get; set; }
        public string OnDoubleClickRuleId { get; set; }
        public bool CanPage { get; set; }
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
        public string KeyColumn { get; set; }
        public string SortColumn { get; set; }
        public GridState State { get { return m_state; } }

        public Result ExpandColumns() { throw new NotImplementedException("[runtime]"); }
    }

    /// <summary>
    /// What a grid holds and what the client changed in it.
    /// </summary>
    public class GridState
    {
        public class GridCell
        {
            public GridColumn Column { get; set; }
            public object Value { get; set; }
        }

        public class GridRow
        {
            private readonly List<GridCell> m_cells = new List<GridCell>();

            public List<GridCell> Cells { get { return m_cells; } }
        }

        private readonly GridColumnCollection m_columns = new GridColumnCollection();
        private readonly List<SortColumn> m_sortColumns = new List<SortColumn>();

        public GridColumnCollection Columns { get { return m_columns; } }
        public List<SortColumn> SortColumns { get { return m_sortColumns; } }
        public string Bind { get; set; }
        public bool SortAscending { get; set; }
        public string PrimaryColumn { get; set; }
        public List<GridRow> SelectedRows { get; private set; } = new List<GridRow>();
        public List<GridRow> AddedRows { get; private set; } = new List<GridRow>();
        public List<GridRow> UpdatedRows { get; private set; } = new List<GridRow>();
        public List<object> DeletedKeys { get; private set; } = new List<object>();

        public string[] GetColumnSortStringArray(GridColumn column) { throw new NotImplementedException("[runtime]"); }

        public Result AddData(Welririx.Core.Data.Paging.DataTablePager table) { return AddData(table, false, false); }

        public Result AddData(Welririx.Core.Data.Paging.DataTablePager table, bool append, bool keepSelections) { throw new NotImplementedException("[runtime]"); }

        public Result ClearSelections() { throw new NotImplementedException("[runtime]"); }
    }

    public class ServerControlUtils
    {
        /// <summary>
        /// The first visible edit box, check box or drop-down under ctrl, depth first.
        /// </summary>
        public static Result FindFirstTabControl(Control ctrl, ref Control first)
        {
            throw new NotImplementedException("[runtime]");
        }
    }
}
