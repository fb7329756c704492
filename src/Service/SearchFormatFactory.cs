using System.Web.UI;
using Welririx.UI.Web.Controls;

namespace Welririx.Search.Service
{
    /// <summary>
    /// Picks the formatter for a single control. A control that is neither searchable nor a grid
    /// gets no formatter.
    /// </summary>
    internal class SearchFormatFactory
    {
        public static ISearchFormatter CreateFormatter(Control control)
        {
            // always check the searchables first, then the grids.  searchables are
            // fields to actually search on
            if (control is ISearchableControl)
                return new SearchableControlFormatter(control);
            else if (control is Grid)
                return new SearchGridFormatter(control);

            // A null return means the control needs no formatting, and callers must check for it.
            return null;
        }
    }
}
