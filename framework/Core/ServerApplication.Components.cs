using System;
using System.Collections.Generic;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.CodeDefinitionAccess;
using Welririx.Core.Data;

namespace Welririx.Core
{
    /// <summary>
    /// The component services of the application.
    /// </summary>
    public static partial class ServerApplication
    {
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

        public static Result GetType(string moniker, ref Type type)
        {
            throw new NotImplementedException("[components]");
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
