using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using Welririx.Core.Data.Paging;
using Welririx.Core.Extensions;
using System.Xml.Linq;

namespace Welririx.Search.Service
{
    /// <summary>
    /// Turns a request context into select, where and order-by operatives on the context's builder,
    /// then optionally runs the query.
    /// </summary>
    internal class AppletSearchEngine
    {
        private RequestContext _context;
        /// <summary>
        /// Table keys already added to the query, so each table is added only once per build.
        /// </summary>
        private List<string> _components;
        private XElement _data;

        public AppletSearchEngine(RequestContext context)
        {
            _context = context;
            _components = new List<string>();
        }

        /// <summary>
        /// Throws when no select operatives could be produced. Runs a union query only when union
        /// where operatives were registered on the builder.
        /// </summary>
        public SearchResults PerformSearch()
        {
            GenerateBuilder();

            // make sure that before trying to perform the query that
            // some operative are added
            if (_context.QueryBuilder.SelectOperatives == null || _context.QueryBuilder.SelectOperatives.Count == 0)
                throw new System.InvalidOperationException("Select operatives must be provided to perform a search operation");

            DataSetPager results;
            string sql;

            // The union path is taken only when PopulateWhereOperatives registered union parts
            // on the builder, which it does not in substitute mode or without initial where operatives.
            if(_context.QueryBuilder.UnionWhereOperatives.Any())
                _context.QueryBuilder.ExecuteUnionSql(null, null, out results, out sql).Assert("Unable to perform the requested search");
            else
                _context.QueryBuilder.ExecuteSql(null, null, out results, out sql).Assert("Unable to perform the requested search");

            // set the grid state data from the search result so that the other
            // attributes of the grid can be utilized in the UI.
            if (_context.SetResultingGridData && _context.GridState != null)
                _context.GridState.AddData(results.Tables[0]);

            // The operatives are the builder's live collections, not copies taken at this point.
            return new SearchResults()
            {
                WhereOperatives = _context.QueryBuilder.WhereOperatives,
                SelectOperatives = _context.QueryBuilder.SelectOperatives,
                OrderOperatives = _context.QueryBuilder.OrderByOperatives,
                Results = results,
                SQL = sql
            };
        }

        /// <summary>
        /// Builds the operatives without running any query, so Results and SQL stay null.
        /// </summary>
        public SearchResults CreateOperatives()
        {
            GenerateBuilder();

            return new SearchResults()
            {
                WhereOperatives = _context.QueryBuilder.WhereOperatives,
                SelectOperatives = _context.QueryBuilder.SelectOperatives,
                OrderOperatives = _context.QueryBuilder.OrderByOperatives
            };
        }

        /// <summary>
        /// Select operatives come first so the grid state they may discover is ready before order
        /// by is built. The builder is cached, so a second call adds to the same query.
        /// </summary>
        private SqlBuilder GenerateBuilder()
        {
            _components.Clear();
            _data = null;

            PopulateSelectOperatives();
            PopulateWhereOperatives();
            PopulateOrderByOperatives();

            return _context.QueryBuilder;
        }

        private void PopulateOrderByOperatives()
        {
            // this is a special case.  If the initial order by operatives are populated
            // then we should just use those and not guess from the grid.
            if (_context.OrderByOperatives != null && _context.OrderByOperatives.Count > 0)
            {
                _context.OrderByOperatives.ToList().ForEach(op => _context.QueryBuilder.AddOrderBy(op));
                return;
            }

            if (_context.GridState != null)
            {
                // Falls back to the grid's sort when no explicit order was given.
                List<IDOperativeByCommonID> orderByOps = ServerControlOrderByOperatives.CreateOperatives(_context.GridState);
                orderByOps.ForEach(op => _context.QueryBuilder.AddOrderBy(op).Assert("Unable to add the order by operative"));
            }
        }

        private void PopulateSelectOperatives()
        {
            // Explicit select operatives replace the builder's columns entirely. Their tables are
            // still registered for any common-ID entries.
            if (_context.SelectOperatives != null && _context.SelectOperatives.Count > 0)
            {
                _context.QueryBuilder.SetAllSelectColumns(_context.SelectOperatives);

                _context.SelectOperatives.ToList().ForEach(x =>
                {
                    if (x is IDOperativeByCommonID)
                        CheckIndividualOperative((IDOperativeByCommonID)x);
                });
            }
            else if (_context.GridState != null)
            {
                AddSelectOperatives(_context.GridState);
            }
            else if (!string.IsNullOrWhiteSpace(_context.VisualContext.Data))
            {
                // With no grid state supplied, the first GridState found in the posted control
                // values is used and kept on the context for later steps.
                var entry = _context.VisualContext.ControlValues.Cast<System.Collections.DictionaryEntry>().FirstOrDefault(x => x.Value is GridState);

                if (entry.Value != null && entry.Value is GridState)
                {
                    _context.GridState = entry.Value as GridState;
                    AddSelectOperatives(_context.GridState);
                }
            }

            // this should only happen when a full builder is being initialized as
            // in this case the default is always to not use the dynamic distinct.
            if (_context.UseDynamicDistinct && _context.QueryBuilder.SelectOperatives != null)
                _context.QueryBuilder.SelectOperatives.ApplyDistinctIfNeeded = true;
        }

        private void AddSelectOperatives(GridState state)
        {
            List<IDOperativeByCommonID> selectOps = ServerControlSelectOperatives.CreateOperatives(state);
            if (selectOps != null)
            {
                // remove the operatives that couldn't be generated before
                // adding them to the query
                selectOps.RemoveAll(item => item == null);

                selectOps.ForEach(op =>
                {
                    CheckIndividualOperative(op);
                    _context.QueryBuilder.AddSelectOperative(op);
                });
            }
        }

        /// <summary>
        /// Based upon the context populate the where operatves taking into account grids and search
        /// all eliminating and union operatives
        /// </summary>
        private void PopulateWhereOperatives()
        {
            SqlBuilder builder = _context.QueryBuilder;

            // check to see if the where operatives are supposed to be substituted with
            // the initial where operatives most of the time this is false
            if (_context.Substitute)
                builder.SetAllWhereOperatives(_context.InitialWhereOperatives);
            else if (_context.InitialWhereOperatives != null)
            {
                //Set the union where operatives first.  This will insure that the .Add method
                //will be able to get it correct
                if (_context.UnionWhereOperatives != null && _context.UnionWhereOperatives.Count > 0)
                {
                    // the union operatives should be the second where operatives anything else needed to be part of
                    // the union needs to just go into the union where operatives
                    builder.AddUnionWhereOperative(_context.InitialWhereOperatives, _context.UseDynamicDistinct ? UnionType.Standard : UnionType.UnionAll);
                    builder.AddUnionWhereOperative(_context.UnionWhereOperatives, _context.UseDynamicDistinct ? UnionType.Standard : UnionType.UnionAll);
                }

                // Operatives are routed by type. The more specific types are tested first, because
                // every one of them is also an IDOperative.
                foreach (IDOperative op in _context.InitialWhereOperatives)
                {
                    if (op is IDOperativeByCommonID)
                        builder.AddWhereIDOperativeByCommonID(op as IDOperativeByCommonID);
                    else if (op is IDOpNestCollection)
                        builder.AddWhereNestOperative(op as IDOpNestCollection);
                    else if (op is IDOpSpecial || op is IDOperative)
                        builder.AddWhereIDOperative(op as IDOperative);
                }
            }

            if (!_context.Substitute && !string.IsNullOrWhiteSpace(_context.VisualContext.Data))
               _context.VisualContext.ControlValues.Cast<System.Collections.DictionaryEntry>().ToList().ForEach(y => AddWhereControlOperative(y.Key.ToString(), y.Value));

            // Flattens nested collections so tables behind operatives at any depth get added to
            // the query.
            var allOperatives = builder.WhereOperatives == null ? null : builder.WhereOperatives.Descendants(c => (c as IDOpNestCollection) != null
                ? ((IDOpNestCollection)c).Collection
                : new DBOperativeCollection()).OfType<IDOperativeByCommonID>();

            if (allOperatives != null)
                allOperatives.ToList().ForEach(x => CheckIndividualOperative(x));
        }

        /// <summary>
        /// Creates operatives based upon the data supplied in the search data block.
        /// </summary>
        private void AddWhereControlOperative(string id, object value)
        {
            // The posted data is parsed once per build and then reused for every control value.
            if (_data == null)
                _data = XElement.Parse(_context.VisualContext.Data);

            // get the operatives from the server control
            var newOps = ServerControlWhereOperatives.CreateOperatives(
                _data,
                id,
                value
            );

            if (newOps != null)
            {
                // remove the operatives that couldn't be generated before
                // adding them to the query
                newOps.RemoveAll(item => item == null);
                newOps.ForEach(op => _context.QueryBuilder.AddWhereIDOperativeByCommonID(op));

                // if new operatives were added then iterate the union enumerable and add the
                // created operatives to it perform the validation for the collection if
                // there is anything here
                if (newOps.Count > 0)
                {
                    // Each control condition is copied into every union branch so all branches
                    // filter the same way.
                    foreach (DBOperativeCollection opCollection in _context.QueryBuilder.UnionWhereOperatives)
                        newOps.ForEach(op => opCollection.Add(op));
                }
            }
        }

        /// <summary>
        /// Adds the operative's table to the query once. The key is the product family plus the
        /// common ID with its last dotted part removed, so "A.B.C" in family F gives "F.A.B".
        /// </summary>
        private void CheckIndividualOperative(IDOperativeByCommonID operative)
        {
            // Assumes the table array has at least one entry.
            string family = operative.ProductFamilyAndTableArray[0].sProductFamily;
            string thisComponent = operative.QualifiedCommonID;

            // this needs to be checked for potential ambig name issue but
            // the legacy applets didn't always check this
            if (thisComponent.IndexOf(".") > -1)
                thisComponent = thisComponent.Substring(0, thisComponent.LastIndexOf("."));

            string sKey = family + "." + thisComponent;

            if (_components.IndexOf(sKey) < 0)
            {
                _components.Add(sKey);
                _context.QueryBuilder.AddTableToQuery(family, thisComponent).Assert("Unable to add table " + sKey + " to query");
            }
        }
    }
}
