// Stand-in for the sign-in service, which is not rebuilt: the current user is the one configured in
// web.config (appSettings CurrentUserName and CurrentUserAccessIds); there is no login and no password.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;

namespace Welririx.Core.Security
{
    /// <summary>
    /// The signed-in user: the configured user, when a CurrentUserName is configured.
    /// </summary>
    public static class UserSecurityService
    {
        private static readonly Lazy<ConfiguredUser> s_user = new Lazy<ConfiguredUser>(
            () => new ConfiguredUser(ConfigurationManager.AppSettings["CurrentUserAccessIds"]));

        public static bool IsCurrentUserAvailable
        {
            get { return !string.IsNullOrEmpty(ConfigurationManager.AppSettings["CurrentUserName"]); }
        }

        public static IAccessUser CurrentUser { get { return IsCurrentUserAvailable ? s_user.Value : null; } }
    }

    /// <summary>
    /// The configured user: works on the application's database, granted the configured access ids.
    /// </summary>
    public class ConfiguredUser : IAccessUser
    {
        private readonly CDBProvider m_provider = new CDBProvider();
        private readonly HashSet<int> m_accessIds;

        internal ConfiguredUser(string accessIds)
        {
            m_accessIds = new HashSet<int>((accessIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
        }

        public CDBProvider UsersDefaultProvider { get { return m_provider; } }

        public CDBProvider GetProvider()
        {
            return m_provider;
        }

        public bool HasAccess(int accessId)
        {
            return m_accessIds.Contains(accessId);
        }
    }
}
