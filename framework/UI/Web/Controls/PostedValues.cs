using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

[assembly: InternalsVisibleTo("Welririx.Search.Tests")]

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// The values the client posts, one ITEM a control (see GridState for a grid's).
    /// </summary>
    internal static class PostedValues
    {
        /// <summary>
        /// An ITEM's value: edit → text, a DateTime or a number by its format ("" when empty);
        /// check → bool; combo → the code; range → a SearchRange of two boxes; grid → a GridState.
        /// </summary>
        internal static object Parse(XElement item)
        {
            switch ((string)item.Attribute("kind"))
            {
                case "edit":
                    return Typed(TypeOf(Format(item)), item.Value);
                case "check":
                    return item.Value == "true";
                case "range":
                    SearchRange range = new SearchRange { FromControlOperation = (string)item.Attribute("from"), ToControlOperation = (string)item.Attribute("to") };
                    foreach (XElement box in item.Elements("BOX"))
                    {
                        string monk = (string)box.Attribute("monk");
                        range.Controls.Add(new EditBox
                        {
                            ID = (string)box.Attribute("name"),
                            Text = box.Value,
                            Moniker = monk,
                            Bind = monk.Substring(monk.LastIndexOf('.') + 1) + "." + (string)box.Attribute("dest"),
                            FormatType = Format(box)
                        });
                    }
                    return range;
                case "grid":
                    return GridState.FromXml(item.Element("GRID"));
                default:
                    return item.Value;
            }
        }

        /// <summary>
        /// The value as the type of the data: Date → DateTime, Integer → int, Double and Currency
        /// → decimal, Boolean → bool ("Y" or "true"), else string; "" when empty, the text when
        /// it does not parse.
        /// </summary>
        internal static object Typed(DataType type, object value)
        {
            string text = value == null || value == DBNull.Value ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (text.Length == 0)
                return "";
            if (type == DataType.Boolean)
                return text == "Y" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            Type target = type == DataType.Date ? typeof(DateTime) : type == DataType.Integer ? typeof(int)
                : type == DataType.Double || type == DataType.Currency ? typeof(decimal) : typeof(string);
            try
            {
                return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                return text;
            }
        }

        /// <summary>
        /// The value as the client shows it: dates as yyyy-MM-dd (with the time when there is one).
        /// </summary>
        internal static string Text(object value)
        {
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                return date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static EditBox.TextFormats Format(XElement e)
        {
            EditBox.TextFormats format;
            Enum.TryParse((string)e.Attribute("fmt"), out format);
            return format;
        }

        private static DataType TypeOf(EditBox.TextFormats format)
        {
            switch (format)
            {
                case EditBox.TextFormats.Date:
                case EditBox.TextFormats.PlainDate:
                case EditBox.TextFormats.DisplayDate:
                case EditBox.TextFormats.LocaleLongDate:
                case EditBox.TextFormats.DateTime:
                    return DataType.Date;
                case EditBox.TextFormats.Int:
                case EditBox.TextFormats.WholeNumber:
                    return DataType.Integer;
                case EditBox.TextFormats.Double:
                case EditBox.TextFormats.Currency:
                    return DataType.Currency;
                default:
                    return DataType.String;
            }
        }
    }
}
