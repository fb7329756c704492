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
    /// A DataTable read page by page.
    /// </summary>
    public class DataTablePager : IPager
    {
        public DataTablePager(DataTable table)
        {
            DataTable = table;
            DefaultView = new DataViewPager(this);
        }

        public DataTable DataTable { get; private set; }

        public DataViewPager DefaultView { get; private set; }

        public int MaxRecords { get; set; }

        public ICollection List { get { return DataTable.Rows; } }

        public event EventHandler<PagerEventArgs> AfterPage;

        public void AcceptChanges() { throw new NotImplementedException("[data]"); }

        public void DisableAutoPage() { throw new NotImplementedException("[data]"); }

        public void EnableAutoPage() { throw new NotImplementedException("[data]"); }
    }

    /// <summary>
    /// The default view of a DataTablePager.
    /// </summary>
    public class DataViewPager
    {
        private readonly DataTablePager m_table;

        internal DataViewPager(DataTablePager table)
        {
            m_table = table;
        }

        public event EventHandler<PagerEventArgs> AfterPage;
    }
}
