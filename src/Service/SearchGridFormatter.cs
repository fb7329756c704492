using System.Web.UI;
using Welririx.UI.Web.Controls;

namespace Welririx.Search.Service
{
    /// <summary>
    /// The goal of this formatting is to ensure that selecting a row from the grid stores
    /// the bind IDs and that the only actions performed are printing
    /// and visibility.  This is necessary for searching from a grid where the only data
    /// that is need is the selected row.
    /// </summary>
    internal class SearchGridFormatter : ISearchFormatter
    {
        /// <summary>
        /// Grid whose selected row supplies the search values.
        /// </summary>
        private Grid _grid;

        public SearchGridFormatter(Control control)
        {
            if (!(control is Grid))
                throw new System.InvalidCastException("Control must be a grid for search formatting");

            // The type was checked just above, so this cast cannot fail.
            _grid = (Grid)control;
        }

        #region ISearchFormatter Members

        /// <summary>
        /// Sends the selected row and identifies it by its bind ID instead of the row ID.
        /// </summary>
        public void FormatControl()
        {
            _grid.SendSelectedRow = true;
            _grid.UseBindForId = true;
        }

        #endregion
    }
}
