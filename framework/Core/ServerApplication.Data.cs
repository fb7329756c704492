using System.Collections.Generic;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core
{
    /// <summary>
    /// The data dictionary services of the application.
    /// </summary>
    public static partial class ServerApplication
    {
        /// <summary>The tables found for a provider, moniker and bind: owner, family, CommonID, is a view.</summary>
        private static readonly Dictionary<string, object[]> s_familyTables = new Dictionary<string, object[]>();

        /// <summary>
        /// The agency tables joined to the parent table of a page; null when there are none.
        /// </summary>
        public static Result GetPageExtensionCollection(string family, string applet, string page, out AgencyPageExtensionColl extensions)
        {
            extensions = null;
            foreach (object[] row in QueryDictionary(new CDBProvider(),
                "SELECT child_moniker, parent_moniker, child_property, parent_property FROM dd_page_extension "
                + "WHERE family = @p0 AND applet = @p1 AND page = @p2 ORDER BY child_moniker", family, applet, page))
            {
                extensions = extensions ?? new AgencyPageExtensionColl();
                extensions.Add(new AgencyPageExtension
                {
                    ChildMoniker = (string)row[0],
                    ParentMoniker = (string)row[1],
                    ChildProperty = (string)row[2],
                    ParentProperty = (string)row[3]
                });
            }
            return extensions == null ? Result.NoDataFound : Result.Success;
        }

        /// <summary>
        /// The table stored for a moniker and bind: its owner, its family as "Owner.Family", its
        /// CommonID and whether it is a view; NoDataFound until AddToProductFamilyTableCache.
        /// </summary>
        public static Result CheckProductFamilyTableCache(CDBProvider provider, string moniker, string bind, ref string productOwner,
            ref string databaseFamily, ref string productFamily, ref bool isViewTable)
        {
            object[] entry;
            lock (s_familyTables)
                if (!s_familyTables.TryGetValue(provider.Name + ":" + moniker + ":" + bind, out entry))
                    return Result.NoDataFound;
            productOwner = (string)entry[0];
            databaseFamily = entry[0] + "." + entry[1];
            productFamily = (string)entry[2];
            isViewTable = (bool)entry[3];
            return Result.Success;
        }

        public static Result AddToProductFamilyTableCache(CDBProvider provider, string moniker, string bind, string productOwner,
            string productFamily, string commonId, bool isViewTable)
        {
            lock (s_familyTables)
                s_familyTables[provider.Name + ":" + moniker + ":" + bind] = new object[] { productOwner, productFamily, commonId, isViewTable };
            return Result.Success;
        }

        public static SchemaLoader GetSchemaLoader(CDBProvider provider)
        {
            return provider.GetSchemaLoader();
        }
    }
}
