using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Welririx.Core.Data;

namespace Welririx.Core.Configuration
{
    /// <summary>
    /// Enumerations of the data dictionary (dd_enumeration), as enum types made at run time.
    /// </summary>
    public class EnumerationUtil
    {
        private static readonly ModuleBuilder s_module = AssemblyBuilder.DefineDynamicAssembly(
            new AssemblyName("Welririx.Enumerations"), AssemblyBuilderAccess.Run).DefineDynamicModule("Welririx.Enumerations");
        private static readonly Dictionary<string, Tuple<Type, bool>> s_types = new Dictionary<string, Tuple<Type, bool>>();

        /// <summary>
        /// The enum type of an enumerated bind: a character enum (each value its code's first
        /// character) when a code is no number; a failing Result when the bind is not enumerated.
        /// </summary>
        public static Result GetEnumerationTypeInfo(string moniker, string bind, ref Type enumType, ref bool isCharEnum)
        {
            string name = moniker + "." + bind;
            lock (s_types)
            {
                Tuple<Type, bool> info;
                if (!s_types.TryGetValue(name, out info))
                {
                    List<object[]> rows = ServerApplication.QueryDictionary(new CDBProvider(),
                        "SELECT name, code FROM dd_enumeration WHERE moniker = @p0 AND bind = @p1", moniker, bind);
                    if (rows.Count == 0) return new Result(6014, ResultSeverity.Error, "No enumeration for " + bind + " of " + moniker);
                    bool isChar = rows.Any(row => !int.TryParse((string)row[1], out _));
                    EnumBuilder builder = s_module.DefineEnum(name, TypeAttributes.Public, typeof(int));
                    foreach (object[] row in rows)
                        builder.DefineLiteral((string)row[0], isChar ? ((string)row[1])[0] : int.Parse((string)row[1]));
                    s_types[name] = info = Tuple.Create(builder.CreateTypeInfo().AsType(), isChar);
                }
                enumType = info.Item1;
                isCharEnum = info.Item2;
                return Result.Success;
            }
        }
    }
}
