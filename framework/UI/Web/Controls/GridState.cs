using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Welririx.Core;
using Welririx.Core.Data.Paging;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// What a grid holds and what the client changed in it. The client posts it as
    /// &lt;GRID bind primary asc size&gt; with COL (id monk bind type name hide upd), SORT (a
    /// column id), ROW kind="sel|add|upd" of C (a cell per column) and DEL (a row's key).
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

        /// <summary>The rows loaded by AddData; null when none were (a posted state).</summary>
        internal List<GridRow> Rows { get; private set; }

        /// <summary>The rows the client shows a page at a time; 0 for all.</summary>
        internal int PageSize { get; set; }

        /// <summary>Set when the rows or the selection changed, so the client gets the state.</summary>
        internal bool Changed { get; set; }

        public string[] GetColumnSortStringArray(GridColumn column) { return new[] { column.Bind }; }

        public Result AddData(DataTablePager table) { return AddData(table, false, true); }

        /// <summary>
        /// Loads the table's rows, after the rows already there when append: each column takes
        /// the result column whose Caption is its Bind, its values typed by its DataType.
        /// </summary>
        public Result AddData(DataTablePager table, bool append, bool clearSelections)
        {
            DataColumn[] sources = Columns.Select(c => table.DataTable.Columns.Cast<DataColumn>()
                .FirstOrDefault(d => string.Equals(d.Caption, c.Bind, StringComparison.OrdinalIgnoreCase))).ToArray();
            if (!append || Rows == null)
                Rows = new List<GridRow>();
            foreach (DataRow data in table.DataTable.Rows)
            {
                GridRow row = new GridRow();
                for (int i = 0; i < Columns.Count; i++)
                    row.Cells.Add(new GridCell { Column = Columns[i], Value = PostedValues.Typed(Columns[i].DataType, sources[i] == null ? null : data[sources[i]]) });
                Rows.Add(row);
            }
            if (clearSelections)
                SelectedRows.Clear();
            Changed = true;
            return Result.Success;
        }

        public Result ClearSelections()
        {
            SelectedRows.Clear();
            Changed = true;
            return Result.Success;
        }

        /// <summary>
        /// The state for the client script (JSON); rows only when loaded, so a posted state keeps
        /// the client's rows.
        /// </summary>
        internal object ToClient()
        {
            Dictionary<string, object> state = new Dictionary<string, object>
            {
                { "bind", Bind }, { "primary", PrimaryColumn }, { "asc", SortAscending }, { "size", PageSize },
                { "sort", SortColumns.Select(s => s.Name).ToArray() },
                { "columns", Columns.Select(c => new Dictionary<string, object> {
                    { "id", c.ID }, { "monk", c.Moniker }, { "bind", c.Bind }, { "type", c.DataType.ToString() },
                    { "name", c.DisplayName ?? c.ID }, { "hide", c.HideAlways }, { "upd", c.CanUpdate } }).ToArray() }
            };
            if (Rows != null)
                state["rows"] = Rows.Select(r => r.Cells.Select(c => c.Value is DateTime ? PostedValues.Text(c.Value) : c.Value).ToArray()).ToArray();
            return state;
        }

        internal static GridState FromXml(XElement grid)
        {
            GridState state = new GridState
            {
                Bind = (string)grid.Attribute("bind"),
                PrimaryColumn = (string)grid.Attribute("primary"),
                SortAscending = (string)grid.Attribute("asc") == "true",
                PageSize = (int?)grid.Attribute("size") ?? 0
            };
            foreach (XElement c in grid.Elements("COL"))
                state.Columns.Add(new GridColumn
                {
                    ID = (string)c.Attribute("id"),
                    Moniker = (string)c.Attribute("monk"),
                    Bind = (string)c.Attribute("bind"),
                    DataType = (DataType)Enum.Parse(typeof(DataType), (string)c.Attribute("type")),
                    DisplayName = (string)c.Attribute("name"),
                    HideAlways = (string)c.Attribute("hide") == "true",
                    CanUpdate = (string)c.Attribute("upd") == "true"
                });
            foreach (XElement sort in grid.Elements("SORT"))
                state.SortColumns.Add(new SortColumn { Name = sort.Value });
            foreach (XElement r in grid.Elements("ROW"))
            {
                GridRow row = new GridRow();
                row.Cells.AddRange(r.Elements("C").Select((c, i) => new GridCell { Column = state.Columns[i], Value = PostedValues.Typed(state.Columns[i].DataType, c.Value) }));
                string kind = (string)r.Attribute("kind");
                (kind == "add" ? state.AddedRows : kind == "upd" ? state.UpdatedRows : state.SelectedRows).Add(row);
            }
            GridColumn key = state.Columns[state.PrimaryColumn];
            foreach (XElement del in grid.Elements("DEL"))
                state.DeletedKeys.Add(PostedValues.Typed(key == null ? DataType.String : key.DataType, del.Value));
            return state;
        }
    }
}
