using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Welririx.Core.Data.Paging
{
    /// <summary>
    /// A paged list of rows.
    /// </summary>
    public interface IPager
    {
        /// <summary>The most rows the query was allowed to return.</summary>
        int MaxRecords { get; }
        /// <summary>The rows.</summary>
        ICollection List { get; }
    }

    public class PagerEventArgs : EventArgs
    {
        public PagerEventArgs(IPager pager)
        {
            Pager = pager;
        }

        public IPager Pager { get; private set; }
    }

    /// <summary>
    /// The results of a query, one pager a table.
    /// </summary>
    public class DataSetPager
    {
        private readonly List<DataTablePager> m_tables = new List<DataTablePager>();

        public IList<DataTablePager> Tables { get { return m_tables; } }
    }

    /// <summary>
    /// The rows of a query, all in one DataTable; the grid shows them a page at a time.
    /// </summary>
    public class DataTablePager : IPager
    {
        private bool m_autoPage = true;

        public DataTablePager(DataTable table)
        {
            DataTable = table;
            DefaultView = new DataViewPager();
        }

        public DataTable DataTable { get; private set; }

        public DataViewPager DefaultView { get; private set; }

        public int MaxRecords { get; internal set; }

        public ICollection List { get { return DataTable.Rows; } }

        /// <summary>The rows of a page: SysConfig.MaximumUnPagedLookups.</summary>
        internal int PageSize { get { return ServerApplication.SysConfig.MaximumUnPagedLookups; } }

        internal int PageIndex { get; private set; }

        public event EventHandler<PagerEventArgs> AfterPage;

        public void AcceptChanges()
        {
            DataTable.AcceptChanges();
        }

        /// <summary>Stops AfterPage until EnableAutoPage.</summary>
        public void DisableAutoPage()
        {
            m_autoPage = false;
        }

        public void EnableAutoPage()
        {
            m_autoPage = true;
        }

        /// <summary>
        /// Moves to a page and raises AfterPage on the table and on its default view.
        /// </summary>
        internal void MoveToPage(int pageIndex)
        {
            PageIndex = pageIndex;
            if (!m_autoPage)
                return;
            PagerEventArgs e = new PagerEventArgs(this);
            if (AfterPage != null)
                AfterPage(this, e);
            DefaultView.RaiseAfterPage(e);
        }
    }

    /// <summary>
    /// The default view of a DataTablePager.
    /// </summary>
    public class DataViewPager
    {
        internal DataViewPager()
        {
        }

        public event EventHandler<PagerEventArgs> AfterPage;

        internal void RaiseAfterPage(PagerEventArgs e)
        {
            if (AfterPage != null)
                AfterPage(this, e);
        }
    }
}
