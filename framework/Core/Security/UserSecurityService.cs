using System;
using Welririx.Core.AccessControl;

namespace Welririx.Core.Security
{
    /// <summary>
    /// Stand-in for the sign-in service, which is not rebuilt here.
    /// </summary>
    public static class UserSecurityService
    {
        public static bool IsCurrentUserAvailable { get { throw new NotImplementedException("[components]"); } }

        public static IAccessUser CurrentUser { get { throw new NotImplementedException("[components]"); } }
    }
}
