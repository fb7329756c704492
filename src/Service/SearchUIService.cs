using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using Welririx.Core.Data;
using Welririx.Core.Extensions;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search.Service
{
    /// <summary>
    /// Entry point for preparing search forms and running searches.
    /// </summary>
    public static class SearchUIService
    {
        #region Initialization And Formatting

        public static void InitializeControlsForSearching(Control control)
        {
            InitializeControlsForSearching(control, null);
        }

        /// <summary>
        /// This will initialized searchable controls that are present on the provided control.  It will
        /// set new control IDs based on the searchable attributes.
        /// </summary>
        public static void InitializeControlsForSearching(Control control, DBOperativeCollection initialValues)
        {
            // Initial values are pushed to the page as commands, so only an IWelririxPage can
            // accept them.
            if (initialValues != null && initialValues.Count > 0 && !(control.Page is IWelririxPage))
                throw new Exception("Control must be placed on an IWelririxPage to format initial values");

            // IDs must be prefixed before the searchables are initialized and given values.
            FormatControlsForSearching(control);
            var searchables = control.Controls.Cast<Control>()
                .Descendants(c => c.Controls.Cast<Control>())
                .OfType<ISearchableControl>();

            // Nested collections are flattened so every common-ID operative can offer an initial
            // value.
            var allOperatives = initialValues == null ? null : initialValues.Descendants(c => (c as IDOpNestCollection) != null
                ? ((IDOpNestCollection)c).Collection
                : new DBOperativeCollection()).OfType<IDOperativeByCommonID>();

            searchables.ToList().ForEach(searchable =>
            {
                searchable.Initialize().Assert("Unable to initialize the search control");

                if (allOperatives != null)
                    allOperatives.ToList().ForEach(op =>
                    {
                        IList<CmdSetControlValue> setControlValueCmds = searchable.SetInitialValue(op);

                        // The page check above only runs when initial values exist. Commands are
                        // silently dropped otherwise.
                        IWelririxPage page = control.Page as IWelririxPage;
                        setControlValueCmds.ToList().ForEach(cmd =>
                        {
                            if (page != null)
                                page.AddCommand(cmd).Assert();
                        });
                    });
            });
        }

        /// <summary>
        /// This method will set generated ids on searchable controls and control the printing.
        /// This will not initialize the search controls.
        /// </summary>
        public static void FormatControlsForSearching(Control control)
        {
            // Children are formatted before their parent, so a SearchRange's children remain
            // unprefixed because their direct parent is the range.
            foreach (Control child in control.Controls)
            {
                if (child.HasControls())
                    FormatControlsForSearching(child);

                ISearchFormatter formatter = SearchFormatFactory.CreateFormatter(child);
                if (formatter != null)
                    formatter.FormatControl();
            }
        }
        #endregion

        #region Service Methods
        /// <summary>
        /// Performs a search using the default search engine.
        /// </summary>
        /// <param name="context"></param>
        public static SearchResults PerformSearch(RequestContext context)
        {
            AppletSearchEngine engine = new AppletSearchEngine(context);
            return engine.PerformSearch();
        }

        /// <summary>
        /// Creates a search operatives set used to perform a standard Welririx search.  This method was designed
        /// to allow controls or callers to access the "Generated" SQL operatives that are created from the overall
        /// searchable control.
        /// </summary>
        /// <param name="context">Context containing the request to create the operatives</param>
        public static SearchResults CreateSearchOperatives(RequestContext context)
        {
            AppletSearchEngine engine = new AppletSearchEngine(context);
            return engine.CreateOperatives();
        }

        /// <summary>
        /// Builds a single where operative from posted data without using the search engine.
        /// </summary>
        public static IDOperative AddSingleWhereOperative(System.Xml.Linq.XElement data, string id, object value)
        {
            return ServerControlWhereOperatives.AddCommonOperative(data, id, value);
        }

        #endregion
    }
}
