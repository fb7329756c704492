/*
 * Turns a grid state's sort columns into order-by operatives, one for each dotted sort string of
 * each sorted column. Each sort column is looked up by name among the grid's columns. Its family
 * comes from the column's moniker, and its path is prefixed with the grid's bind when that bind is
 * set. Direction comes from the single grid-wide SortAscending flag, so every operative returned
 * shares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;

namespace Welririx.Search.Service
{
    /// <summary>
    /// Class to package up operatives based on server controls.
    /// </summary>
    class ServerControlOrderByOperatives
    {
        /// <summary>
        /// Method to convert server controls into their associated operatives
        /// </summary>
        /// <param name="state">The grid state.</param>
        /// <returns>Sorted order by operatives.</returns>
        public static List<IDOperativeByCommonID> CreateOperatives(GridState state)
        {
            List<IDOperativeByCommonID> results = new List<IDOperativeByCommonID>();

            // With no sort columns, an empty list is returned, never null.
            if (state.SortColumns != null && state.SortColumns.Count > 0)
            {
                foreach (var sortColumn in state.SortColumns)
                {
                    GridColumn column = state.Columns[sortColumn.Name];

                    // A name matching no grid column aborts the whole conversion instead of
                    // skipping that column.
                    if (column == null)
                        throw new NullReferenceException("Sort column was not found on the grid");

                    foreach (string sortString in state.GetColumnSortStringArray(column))
                    {
                        // Sort strings without a dot are skipped. For example, "Person.Name" with
                        // grid bind "Order" becomes "Order.Person.Name".
                        if (sortString != null && sortString.Contains("."))
                        {
                            results.Add(new IDOperativeByCommonID(Moniker.GetFamilyName(column.Moniker), 
                                string.IsNullOrWhiteSpace(state.Bind) ? sortString : state.Bind + "." + sortString, 
                                state.SortAscending ? OrderByDirection.Ascending : OrderByDirection.Descending));
                        }
                    }
                }
            }

            return results;
        }
    }
}
