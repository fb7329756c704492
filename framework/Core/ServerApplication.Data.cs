using System;
using System.Collections.Generic;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.CodeDefinitionAccess;
using Welririx.Core.Data;

namespace Welririx.Core
{
    /// <summary>
    /// The data dictionary services of the application.
    /// </summary>
    public static partial class ServerApplication
    {
        public static Result GetPageExtensionCollection(string family, string applet, string page, out AgencyPageExtensionColl extensions)
        {
            throw new NotImplementedException("[data]");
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

        public static SchemaLoader GetSchemaLoader(CDBProvider provider)
        {
            return provider.GetSchemaLoader();
        }
    }
}
