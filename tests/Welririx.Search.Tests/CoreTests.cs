/*
 * Tests the core services the search relies on: string-table lookup with fill-in arguments and the
 * fallback for a missing key, the rule that adding Results keeps the worse one while Assert throws
 * on failure, and the splitting of monikers into family, component, class name and page path.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Search;
using Xunit;

namespace Welririx.Search.Tests
{
    public class CoreTests
    {
        [Fact]
        public void StringTableFillsFragmentsAndLeavesAMissingKey()
        {
            typeof(SearchApplet).ToString(); // the module's assembly holds the string table
            string message = "";
            // The two arguments fill the message's placeholders; the test only checks that both
            // appear.
            Result res = ServerApplication.Strings.LoadLocalString(ref message, null, "SearchApplet_TooManyRecords", "10", "20");
            Assert.True(res.IsSuccess);
            Assert.Contains("10", message);
            Assert.Contains("20", message);

            string title = null;
            // For a missing key the output is set to the key itself, replacing null, and loading
            // it from the Welririx.Search resource file fails.
            ServerApplication.Strings.LoadLocalString(ref title, null, "SearchApplet_NoSuchTable");
            Assert.Equal("SearchApplet_NoSuchTable", title);

            Assert.True(ServerApplication.Strings.LoadStringFromResourceFile(ref title, "SearchApplet_NoSuchTable", "Welririx.Search").HasFailed);
        }

        [Fact]
        public void ResultKeepsTheWorseAndAssertThrows()
        {
            Result res = Result.Success;
            // Success plus NoDataFound gives that very NoDataFound instance, which still counts as
            // success.
            res += Result.NoDataFound;
            Assert.Same(Result.NoDataFound, res);
            Assert.True(res.IsSuccess);

            Result error = new Result(32000L, ResultSeverity.Error, "error");
            Result fatal = new Result(32001L, ResultSeverity.Fatal, "fatal");
            // Once fatal is added, the milder error added after it does not replace it.
            res += fatal;
            res += error;
            Assert.Same(fatal, res);
            Assert.True(res.HasFailed);

            // Assert returns quietly on success; on failure it throws a ResultException carrying
            // the given message and the Result itself.
            Result.Success.Assert("not thrown");
            ResultException ex = Assert.Throws<ResultException>(() => error.Assert("checked"));
            Assert.Equal("checked", ex.Message);
            Assert.Same(error, ex.Result);
        }

        [Fact]
        public void MonikerGivesFamilyAndComponent()
        {
            // Welririx.Resources.Employee splits into the family Welririx.Resources and the
            // component Employee; a name with no dot has a null family.
            Assert.Equal("Welririx.Resources", Moniker.GetFamilyName("Welririx.Resources.Employee"));
            Assert.Equal("Employee", Moniker.GetCompName("Welririx.Resources.Employee"));
            Assert.Null(Moniker.GetFamilyName("Employee"));
            // For Welririx.Search.SearchApplet the class name is SearchApplet and the page path is
            // Search.
            Moniker moniker = new Moniker("Welririx.Search.SearchApplet");
            Assert.Equal("SearchApplet", moniker.ClassName);
            Assert.Equal("Search", moniker.PagePath);
        }
    }
}
