/*
 * Builds select operatives for every column of a grid state. Each operative pairs the family from
 * the column's moniker with a bind path, which is prefixed by the grid's bind when that is set.
 * Any column lacking a moniker or bind aborts the whole call with an exception.
 * AddIndividualGridColumn splits bind paths that contain bracketed names into one operative per
 * name, and otherwise yields the path as a single operative.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.Search.Service
{
    /// <summary>
    /// Class to package up operatives based on server controls.
    /// </summary>
    class ServerControlSelectOperatives
    {
        /// <summary>
        /// Creates the select operatives for the grid state's columns.
        /// </summary>
        /// <param name="state">The grid state</param>
        /// <returns>The select operatives.</returns>
        public static List<IDOperativeByCommonID> CreateOperatives(GridState state)
        {
            List<IDOperativeByCommonID> list = new List<IDOperativeByCommonID>();

            foreach (GridColumn column in state.Columns)
            {
                // Both values are needed: the moniker gives the family and the bind gives the
                // path.
                if (column.Moniker != null && column.Bind != null)
                {
                    if (!string.IsNullOrWhiteSpace(state.Bind))
                        list.AddRange(AddIndividualGridColumn(column, Moniker.GetFamilyName(column.Moniker), state.Bind + "." + column.Bind));
                    else
                        list.AddRange(AddIndividualGridColumn(column, Moniker.GetFamilyName(column.Moniker), column.Bind));
                }
                else
                    throw new ArgumentNullException("Column " + column.ClientID + " has an invalid bind or moniker");
            }

            return list;
        }

        /// <summary>
        /// Text outside brackets, including any grid prefix, is dropped for bracketed paths. For
        /// example, "Order.[A].x[B]" yields "A", then the remainder ".x[B]" yields "B", and the
        /// empty remainder ends the loop.
        /// </summary>
        private static IEnumerable<IDOperativeByCommonID> AddIndividualGridColumn(GridColumn column, string family, string bind)
        {
            List<IDOperativeByCommonID> results = new List<IDOperativeByCommonID>();

            if (bind.IndexOf("[") != -1)
            {
                while (bind.IndexOf("[") != -1)
                {
                    string udfBind = bind.Substring(bind.IndexOf("[") + 1);
                    results.Add(new IDOperativeByCommonID(family, udfBind.Substring(0, udfBind.IndexOf("]"))));
                    // Cutting past the first "]" moves the next bracket pair to the front, so each
                    // pass consumes exactly one pair.
                    bind = bind.Substring(bind.IndexOf("]") + 1);
                }
            }
            else
                results.Add(new IDOperativeByCommonID(family, bind));
            
            return results;
        }
    }
}
