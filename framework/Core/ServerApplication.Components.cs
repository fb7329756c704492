using System;
using System.Collections.Generic;
using Npgsql;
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
        /// <summary>The access ids of a code table (dd_code_access); NoDataFound when it has none.</summary>
        public static Result GetCodeDefinitionTableAccessItems(string owner, string productFamily, string commonId, ref CodeDefAccessItem item)
        {
            List<object[]> rows = QueryDictionary(new CDBProvider(),
                "SELECT a.add_access, a.edit_access, a.delete_access FROM dd_code_access a JOIN dd_table t ON t.table_key = a.table_key " +
                "JOIN dd_product_family f ON f.name = t.product_family WHERE f.owner = @p0 AND t.product_family = @p1 AND t.common_id = @p2",
                owner, productFamily, commonId);
            if (rows.Count == 0) return Result.NoDataFound;
            item = new CodeDefAccessItem { AddAccess = (int)rows[0][0], EditAccess = (int)rows[0][1], DeleteAccess = (int)rows[0][2] };
            return Result.Success;
        }

        /// <summary>The component of a moniker, on the user's database; null when the dictionary has no such component.</summary>
        public static IComponent NewComponent(string moniker, IAccessUser user)
        {
            return NewComponent(moniker, user.UsersDefaultProvider);
        }

        public static IComponent NewComponent(string moniker, object parent, IAccessUser user)
        {
            return NewComponent(moniker, user);
        }

        public static Result GetType(string moniker, ref Type type)
        {
            IComponent component = NewComponent(moniker, new CDBProvider());
            if (component == null) return new Result(6013, ResultSeverity.Error, "No component " + moniker);
            type = component.GetType();
            return Result.Success;
        }

        /// <summary>The table of the data dictionary, a list of components (dd_component_list) or a table's component.</summary>
        private static IComponent NewComponent(string moniker, CDBProvider provider)
        {
            if (moniker == "Welririx.MetaData.Table") return new Welririx.MetaData.Table(provider);
            List<object[]> rows = QueryDictionary(provider, "SELECT item_moniker FROM dd_component_list WHERE list_moniker = @p0", moniker);
            if (rows.Count == 0) return TableComponent.Create(moniker, provider);
            return new ComponentCollection(moniker, TableComponent.Create((string)rows[0][0], provider));
        }

        /// <summary>The rows of a query on the data dictionary, its values the parameters @p0, @p1, ...</summary>
        internal static List<object[]> QueryDictionary(CDBProvider provider, string sql, params object[] values)
        {
            List<object[]> rows = new List<object[]>();
            using (NpgsqlConnection connection = provider.OpenConnection())
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("p" + i, values[i]);
                using (NpgsqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
            }
            return rows;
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
            return new Welririx.Core.Configuration.EnumerationUtil();
        }
    }
}
