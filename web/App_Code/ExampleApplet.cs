using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.Example
{
    /// <summary>
    /// The example's parent applet: each rule opens the search the way a parent applet does,
    /// with one of the example page's boxes as the source that gets the selected value back.
    /// </summary>
    public class ExampleApplet : ChildVisualApplet
    {
        private const string Search = "Controls/EmployeeSearch.ascx";

        /// <summary>The generic search of employees in a popup, searched on open.</summary>
        public Result FindEmployee() { return Open("txtEmployee", true, true); }

        /// <summary>The generic search of the department codes in this window.</summary>
        public Result FindDepartment() { return Open("txtDepartment", true); }

        /// <summary>The custom search in a popup.</summary>
        public Result CustomSearch() { return Open("txtEmployeeKey", true, true, Search); }

        /// <summary>The custom search in a window of its own.</summary>
        public Result CustomSearchWindow() { return Open("txtEmployeeKey", false, true, Search); }

        /// <summary>The custom search with several rows selectable and expired employees left out.</summary>
        public Result CustomSearchOptions()
        {
            return Open("txtEmployeeKey", true, true, Search, true, false, "Welririx.Resources", "Employee.ExpireDate");
        }

        /// <summary>The department codes in the view codeView of this page.</summary>
        public Result ShowCodes() { return Open(null, "codeView", 1); }

        private Result Open(string sourceId, params object[] args)
        {
            Applet search;
            Result res = Applet.CreateApplet(out search, CurrentUser,
                new VisualContext(sourceId, Page, null, null, "Welririx.Search.SearchApplet", VContext.Data));
            return res.IsSuccess ? search.Execute("InitView", args) : res;
        }
    }
}
