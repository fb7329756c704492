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
    public static class ServerApplication
    {
        private static readonly LocalStrings s_strings = new LocalStrings();
        private static readonly SystemConfiguration s_sysConfig = new SystemConfiguration();
        private static readonly EnumerationsConfiguration s_enumerations = new EnumerationsConfiguration();
        private static readonly Dictionary<string, string[]> s_familyTableCache = new Dictionary<string, string[]>();

        public static LocalStrings Strings { get { return s_strings; } }

        public static SystemConfiguration SysConfig { get { return s_sysConfig; } }

        public static EnumerationsConfiguration EnumerationsConfig { get { return s_enumerations; } }

        public static bool DeepPath { get { return SystemConfiguration.GetBool("DeepPath"); } }

        public static bool IsPagePathDeep { get { return SystemConfiguration.GetBool("IsPagePathDeep"); } }

        public static Result GetMoniker(string monikerName, bool create, out Moniker moniker)
        {
            moniker = new Moniker(monikerName);
            return Result.Success;
        }

        public static int GetInt(object value)
        {
            return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
        }

        public static SchemaLoader GetSchemaLoader(CDBProvider provider)
        {
            return provider.GetSchemaLoader();
        }

        public static Result GetCodeDefinitionTableAccessItems(string owner, string productFamily, string commonId, ref CodeDefAccessItem item)
        {
            throw new NotImplementedException("[components]");
        }

        public static IComponent NewComponent(string moniker, IAccessUser user)
        {
            throw new NotImplementedException("[components]");
        }

        public static IComponent NewComponent(string moniker, object parent, IAccessUser user)
        {
            return NewComponent(moniker, user);
        }

        public static Result GetPageExtensionCollection(string family, string applet, string page, out AgencyPageExtensionColl extensions)
        {
            throw new NotImplementedException("[data]");
        }

        public static Result GetType(string moniker, ref Type type)
        {
            throw new NotImplementedException("[components]");
        }

        public static Result CheckProductFamilyTableCache(CDBProvider provider, string moniker, string bind, ref string productOwner,
            ref string databaseFamily, ref string productFamily, ref bool isViewTable)
        {
            throw new NotImplementedException("[data]");
        }

        public static Result AddToProductFamilyTableCache(CDBProvider provider, string moniker, string bind, string productOwner,
            string productFamily, string commonId, bool isViewTable)
        {
            throw new NotImplementedException("[data]");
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
            return int.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : defaultValue;
        }

        internal static bool GetBool(string key)
        {
            bool value;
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
            if (text != null) return text.Trim().Length == 0 ? 0 : (int)decimal.Parse(text.Trim());
            return Convert.ToInt32(value);
        }
    }
}

namespace Welririx.Core
{
    /// <summary>
    /// The enumerations of the application.
    /// </summary>
    public class EnumerationsConfiguration
    {
        public Welririx.Core.Configuration.EnumerationUtil GetEnumerationUtil(System.Type enumType)
        {
            throw new System.NotImplementedException("[components]");
        }
    }
}
