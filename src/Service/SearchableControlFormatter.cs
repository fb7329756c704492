using System.Web.UI;
using Welririx.UI.Web.Controls;

namespace Welririx.Search.Service
{
    /// <summary>
    /// Prepares one searchable control so its posted value can be turned into a search condition.
    /// </summary>
    internal class SearchableControlFormatter : ISearchFormatter
    {
        private Control _searchControl;

        public SearchableControlFormatter(Control control)
        {
            // Throws here so a wrongly typed control fails at construction, not when it is
            // formatted.
            if (!(control is ISearchableControl))
                throw new System.InvalidOperationException("Control must be a searchable control");

            _searchControl = control;
        }

        #region ISearchFormatter Members

        /// <summary>
        /// Not idempotent: every call prepends the prefix again, so a control should be formatted
        /// only once.
        /// </summary>
        public void FormatControl()
        {
            // don't append the search prefix for child controls of the search range as these controls
            // will not be directly searched for.  They will instead be combined and treated as one
            // searchable IDOperative.
            if (!(_searchControl.Parent is SearchRange))
                _searchControl.ID = ((ISearchableControl)_searchControl).SearchPrefix + _searchControl.ID;

            CheckPrinting();
        }

        #endregion

        /// <summary>
        /// Stops empty inputs from being sent, so a blank field or unchecked box adds no condition
        /// to the search.
        /// </summary>
        private void CheckPrinting()
        {
            // if the control is a edit box then turn off printing
            // when the null.  with controls that cannot be null, this is very
            // important when doing a blind search
            if (_searchControl is EditBox)
                ((EditBox)_searchControl).PrintWhenNull = false;

            // when controls are unchecked we need to be able do not print anything
            // to the server to indicate that the control should not be searched for.
            else if (_searchControl is CheckBox)
                ((CheckBox)_searchControl).PrintWhenUnchecked = false;
        }
    }
}
