using System;
using Welririx.Core.Data;
using Welririx.Core;
using Welririx.Core.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search.Service
{
    /// <summary>
    /// Carries everything one search needs: preset operatives, the visual context, grid state and
    /// provider. It also owns the lazily built query builder, so one instance backs one query.
    /// </summary>
    public class RequestContext
    {
        private SqlBuilder _builder;

        /// <summary>
        /// Collection of operatives that will be used to prepopulate the search.  This
        /// is useful for scenarios that caller needs to perform in the background and they
        /// don't require a visual context.
        /// </summary>
        public DBOperativeCollection InitialWhereOperatives { get; set; }

        /// <summary>
        /// Collection of operatives that will be added in a union query to the main query.
        /// </summary>
        public DBOperativeCollection UnionWhereOperatives { get; set; }

       /// <summary>
        /// Collection of operatives that will be added to the select statement.  This
        /// allows for the direct manipulation of the result set.
        /// </summary>
        public DBOperativeCollection SelectOperatives { get; set; }

        /// <summary>
        /// Collection of operatives to be used to constuct an order by statement.
        /// </summary>
        public DBOperativeCollection OrderByOperatives { get; set; }


        /// <summary>
        /// Visual context passed into the server, this is what will be evaluated to generate
        /// the operatives that are used to construct the query.
        /// </summary>
        public VisualContext VisualContext { get; set; }

        /// <summary>
        /// Currently used CDBProvider that will be used.
        /// </summary>
        public CDBProvider Provider { get; set; }

        /// <summary>
        /// The grid state that will be evaluated to generate the select operatives
        /// and in some cases the order by operatives that are used to construct the query.
        /// </summary>
        public GridState GridState { get; set; }

        /// <summary>
        /// True if the where operatives provided should get used.  This only affects the where operatives
        /// no other operatives.  When this is set to true, the <see cref="InitialWhereOperatives"/> have to be
        /// populated with what you need the search to use.
        /// </summary>
        public bool Substitute { get; set; }

        /// <summary>
        /// True if the result from the query should get placed into the grid state.  This
        /// will result in a postback to the server and a lost of select operatives.
        /// </summary>
        public bool SetResultingGridData { get; set; }

        /// <summary>
        /// Flag to indicate that the selected operatives should use the dynamic distinct
        /// logic.
        /// </summary>
        public bool UseDynamicDistinct { get; set; }

        /// <summary>
        /// Built on first access and then reused, so every operative added during a search lands in
        /// the same builder. Setting Provider after the first access has no effect on the builder
        /// already made.
        /// </summary>
        internal SqlBuilder QueryBuilder
        {
            get
            {
                if (_builder == null)
                {
                    // With no provider and no signed-in user there is nothing to fall back on, so
                    // the search fails here instead of later inside the builder.
                    if (Provider == null && !UserSecurityService.IsCurrentUserAvailable)
                        throw new Exception("Provider must be supplied for a search operation");

                    // An explicitly supplied provider always wins. The current user's default
                    // provider is stored back into Provider so later readers see the one actually
                    // used.
                    Provider = Provider ?? UserSecurityService.CurrentUser.UsersDefaultProvider;

                    _builder = new SqlBuilder(Provider);
                    // Initialization must happen before the data source flag below is set and
                    // before any operatives are added.
                    _builder.InitializeQuery();

                    // always perform fully qualified searches through the search
                    // service, this insures that searches by id are not ambiguous
                    _builder.DataSource.EnforceFullQualificationOnIDOperative = true;
                }

                return _builder;
            }
        }
    }
}
