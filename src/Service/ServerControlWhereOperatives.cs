using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using System.Xml.Linq;

namespace Welririx.Search.Service
{
    /// <summary>
    /// Class to package up operatives based on server controls.
    /// </summary>
    class ServerControlWhereOperatives
    {
        /// <summary>
        /// These instances exist only to read each control type's SearchPrefix, which is matched
        /// against control IDs to decide how a value is handled.
        /// </summary>
        private static EditBox PrefixEditBox = new EditBox();
        private static CheckBox PrefixCheckBox = new CheckBox();
        private static DropDownBox PrefixDropDownBox = new DropDownBox();
        private static SearchRange PrefixSearchRange = new SearchRange();

        /// <summary>
        /// Method to convert server controls into their associated operatives
        /// </summary>
        /// <param name="requestData">The incoming XML Container.</param>
        /// <param name="id">The controls ID</param>
        /// <param name="value">The value of the server control.</param>
        /// <returns>A list of operatives if there is a SearchRange, only one operative for EditBox, CheckBox or DropDownBox.</returns>
        public static List<IDOperativeByCommonID> CreateOperatives(XElement requestData, string id, object value)
        {
            // Null or blank values add no condition; the caller gets null rather than an empty
            // list, so it must check for null.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                return null;
            
            //simple controls
            if (id.Contains(PrefixEditBox.SearchPrefix) || id.Contains(PrefixCheckBox.SearchPrefix) || id.Contains(PrefixDropDownBox.SearchPrefix))
            {
                // A drop-down value of "0" means nothing is selected, so it adds no condition.
                if (id.Contains(PrefixDropDownBox.SearchPrefix) && value.ToString() == "0")
                    return null;

                // Any value that parses as a whole number zero (e.g. "0", "00", "-0") is treated
                // as empty and skipped, for edit boxes and check boxes too.
                long val;

                //if it's numeric, and its 0, dont do anything with it.
                if (long.TryParse(value.ToString(), out val))
                    if (val == 0)
                        return null;

                // A date equal to NullDefault.DateTimeDefault counts as unset and is skipped.
                if (value is DateTime)
                    if ((DateTime)value == NullDefault.DateTimeDefault)
                        return null;
                
                // A simple control always yields a one-item list, but that item is null when no
                // matching ITEM is found in the request data.
                return new List<IDOperativeByCommonID>()
                {
                    AddCommonOperative(requestData, id, value)
                };
            }   
            
            //searchrange controls
            if (value is SearchRange)
                return AddSearchRangeOperatives(requestData, id, value);

            // IDs with no known prefix that are not a SearchRange add no conditions.
            return null;
        }

        /// <summary>
        /// Adds a common operative from a flow and a server control.
        /// </summary>
        /// <param name="requestData">The incoming XML container data.</param>
        /// <param name="id">The identifier for the server control to be used.</param>
        /// <param name="value">The server control.</param>
        /// <returns>An operative.</returns>
        public static IDOperativeByCommonID AddCommonOperative(XElement requestData, string id, object value)
        {
            string bind = null;
            string moniker = null;
            ComparisonOperator op = ComparisonOperator.Equals;

            //identify bind and moniker
            var compsQuery =
                from comp in requestData.Elements("COMP")
                where comp.Attribute("id") != null
                from item in comp.Elements("ITEM")
                where IsCorrectItem(item, id)
                select new
                {
                    // For monk "A.B.Person" and dest "Name", moniker is "A.B.Person" and bind
                    // becomes "Person.Name"; a monk with no dot is used whole.
                    moniker = item.Attribute("monk").Value,
                    bind = item.Attribute("monk").Value.Substring(item.Attribute("monk").Value.LastIndexOf(".") + 1) + "." + item.Attribute("dest").Value
                };

            // When several ITEM elements match the id, only the first one is used.
            if (compsQuery.Count() > 0)
            {
                bind = compsQuery.ToList()[0].bind;
                moniker = compsQuery.ToList()[0].moniker;
            }

            // Without a matching ITEM there is no bind or moniker, so null is returned instead of
            // an operative.
            if (bind != null && moniker != null)
            {
                if (value is string)
                {
                    string search = value.ToString();

                    // A "%" or "?" in the text turns the match into LIKE; "?" becomes the
                    // single-character wildcard "_", so "Sm?th%" is searched as "Sm_th%".
                    if (search.IndexOf("%") != -1 || search.IndexOf("?") != -1)
                    {
                        search = search.Replace("?", "_");
                        op = ComparisonOperator.Like;
                    }
                   
                    return new IDOperativeByCommonID(Moniker.GetFamilyName(moniker), bind, op, search);
                }
                // Values that are not strings are compared with Equals as they are.
                return new IDOperativeByCommonID(Moniker.GetFamilyName(moniker), bind, op, value);
            }

            return null;
        }
        
        /// <summary>
        /// Adds a search range operative from a flow and a server control, this is different than adding a common operative since it is on 2 different server controls.
        /// </summary>
        /// <param name="requestData">The incoming XML container data.</param>
        /// <param name="id">The identifier for the server control to be used.</param>
        /// <param name="value">The server control.</param>
        /// <returns>A list of operatives.</returns>
        private static List<IDOperativeByCommonID> AddSearchRangeOperatives(XElement requestData, string id, object value)
        {
            List<IDOperativeByCommonID> list = null;
            var range = value as SearchRange;
            // A range must have exactly two items, the from box and the to box; anything else
            // returns null.
            if (range != null && range.Items.Count == 2)
            {
                list = new List<IDOperativeByCommonID>();

                // Each item is cast to EditBox, so a range holding another control type throws
                // here.
                range.Items.Cast<EditBox>().ToList().ForEach((box) =>
                    {
                        // A box with no moniker or bind, or with blank or "0" text, is skipped, so
                        // a half-filled range gives a single condition.
                        if (!string.IsNullOrWhiteSpace(box.Moniker) && !string.IsNullOrWhiteSpace(box.Bind)
                                && box.Text != "0" && !string.IsNullOrWhiteSpace(box.Text))
                        {
                            // The first item uses the from operator and the other uses the to
                            // operator; for example ">=" and "<" give a range that includes its
                            // start and excludes its end.
                            string operation = (box == range.Items[0] ? range.FromControlOperation.Trim() : range.ToControlOperation.Trim());
                            ComparisonOperator op;

                            switch (operation)
                            {
                                case ">":
                                    op = ComparisonOperator.GreaterThan;
                                    break;
                                case ">=":
                                    op = ComparisonOperator.GreaterThanOrEqual;
                                    break;
                                case "<":
                                    op = ComparisonOperator.LessThan;
                                    break;
                                case "<=":
                                    op = ComparisonOperator.LessThanOrEqual;
                                    break;
                                case "=":
                                    op = ComparisonOperator.Equals;
                                    break;
                                case "LIKE":
                                    op = ComparisonOperator.Like;
                                    break;
                                default:
                                    // Only >, >=, <, <=, = and LIKE are accepted after trimming,
                                    // and they are matched case-sensitively.
                                    throw new ArgumentException("Invalid search range operation");
                            }

                            // Date boxes must parse as dates so the comparison is done on a
                            // DateTime and not on text; text that does not parse throws.
                            if (box.FormatType == EditBox.TextFormats.Date || box.FormatType == EditBox.TextFormats.PlainDate)
                            {
                                DateTime dt;

                                if (!DateTime.TryParse(box.Text, out dt))
                                    throw new InvalidCastException("Unable to case the search range criteria to a valid date structure");

                                list.Add(new IDOperativeByCommonID(Moniker.GetFamilyName(box.Moniker), box.Bind, op, dt));
                            }
                            else
                                list.Add(new IDOperativeByCommonID(Moniker.GetFamilyName(box.Moniker), box.Bind, op, box.Text));
                        }
                    });
            }

            return list;
        }

        /// <summary>
        /// An ITEM matches only if its name equals the control id and it has both a dest and a monk
        /// attribute.
        /// </summary>
        private static bool IsCorrectItem(XElement item, string id)
        {
            return item.Attribute("name") != null && 
                item.Attribute("name").Value == id &&
                item.Attribute("dest") != null && 
                item.Attribute("monk") != null;
        }
    }
}
