using System;

namespace Welririx.Core.Configuration
{
    /// <summary>
    /// Enumerations of the data dictionary, as enum types.
    /// </summary>
    public class EnumerationUtil
    {
        public static Result GetEnumerationTypeInfo(string moniker, string bind, ref Type enumType, ref bool isCharEnum)
        {
            throw new NotImplementedException("[components]");
        }
    }
}
