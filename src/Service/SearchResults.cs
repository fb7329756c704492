using Welririx.Core.Data;
using Welririx.Core.Data.Paging;

namespace Welririx.Search.Service
{
    /// <summary>
    /// Results from a search.  Result set and actual SQL Statement along
    /// with the operatives that produced them.
    /// </summary>
    public class SearchResults
    {
        /// <summary>
        /// Only this assembly can create results, so callers always receive them from the search
        /// service.
        /// </summary>
        internal SearchResults() { }

        /// <summary>
        /// The where operatives that were created from the applet request
        /// </summary>
        public DBOperativeCollection WhereOperatives { get; internal set; }

        /// <summary>
        /// The select operatives that were created from the applet request
        /// </summary>
        public DBOperativeCollection SelectOperatives { get; internal set; }

        /// <summary>
        /// The order by operatives that were created from the applet request
        /// </summary>
        public DBOperativeCollection OrderOperatives { get; internal set; }

        /// <summary>
        /// The result dataset from performing the query
        /// </summary>
        public DataSetPager Results { get; internal set; }

        /// <summary>
        /// The sql that was used to execute the query.
        /// </summary>
        public string SQL { get; internal set; }
    }
}
