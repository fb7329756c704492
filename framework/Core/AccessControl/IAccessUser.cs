using Welririx.Core.Data;

namespace Welririx.Core.AccessControl
{
    /// <summary>
    /// The signed-in user: the database the user works on and the access rights granted.
    /// </summary>
    public interface IAccessUser
    {
        CDBProvider UsersDefaultProvider { get; }
        CDBProvider GetProvider();
        bool HasAccess(int accessId);
    }
}
