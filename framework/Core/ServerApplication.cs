/*
 * Holds the application's shared service objects and reads switches and limits from appSettings at
 * each access rather than keeping them. Missing or unparsable settings fall back to false for
 * switches and to fixed defaults for limits. GetInt and Converter.CastToInt turn loosely typed row
 * and control values into ints, with null and DBNull giving 0.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.CodeDefinitionAccess;
using Welririx.Core.Data;

namespace Welririx.Core
{
    /// <summary>
    /// The application's shared services: strings, settings, the data dictionary and components.
    /// </summary>
    public static partial class ServerApplication
    {
        private static readonly LocalStrings s_strings = new LocalStrings();
        private static readonly SystemConfiguration s_sysConfig = new SystemConfiguration();
        private static readonly EnumerationsConfiguration s_enumerations = new EnumerationsConfiguration();

        public static LocalStrings Strings { get { return s_strings; } }

        public static SystemConfiguration SysConfig { get { return s_sysConfig; } }

        public static EnumerationsConfiguration EnumerationsConfig { get { return s_enumerations; } }

        public static bool DeepPath { get { return SystemConfiguration.GetBool("DeepPath"); } }

        public static bool IsPagePathDeep { get { return SystemConfiguration.GetBool("IsPagePathDeep"); } }

        /// <summary>
        /// Builds a new Moniker from the name on each call and always reports Success.
        /// </summary>
        public static Result GetMoniker(string monikerName, bool create, out Moniker moniker)
        {
            moniker = new Moniker(monikerName);
            return Result.Success;
        }

        public static int GetInt(object value)
        {
            // Convert.ToInt32 rounds fractional numbers to the nearest even integer, so 2.5 gives
            // 2 and 3.5 gives 4.
            return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
        }

    }

    /// <summary>
    /// The settings the module reads, from appSettings, with defaults.
    /// </summary>
    public class SystemConfiguration
    {
        public int MaximumUnPagedLookups { get { return GetInt("MaximumUnPagedLookups", 100); } }

        public int MaximumLookups { get { return GetInt("MaximumLookups", 1000); } }

        private static int GetInt(string key, int defaultValue)
        {
            int value;
            // A missing key yields null, which fails TryParse like any non-integer text, so the
            // default applies: "abc" for MaximumLookups gives 1000.
            return int.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : defaultValue;
        }

        internal static bool GetBool(string key)
        {
            bool value;
            // Only text that parses as true gives true; a missing, unparsable or "false" value
            // gives false.
            return bool.TryParse(ConfigurationManager.AppSettings[key], out value) && value;
        }
    }

    /// <summary>
    /// Casts between the loosely typed values of controls and rows.
    /// </summary>
    public class Converter
    {
        public static int CastToInt(object value)
        {
            if (value == null || value is DBNull) return 0;
            string text = value as string;
            // Blank text counts as 0; other text goes through decimal and is truncated toward
            // zero, so "12.7" gives 12 and "-3.9" gives -3, while non-numeric text throws.
            if (text != null) return text.Trim().Length == 0 ? 0 : (int)decimal.Parse(text.Trim());
            return Convert.ToInt32(value);
        }
    }
}
