/*
 * Exposes rows of the dd_table dictionary table as a component whose schema is built in code, with
 * table_key as the primary key plus product_family and common_id. Setting Key selects the row
 * through the base's PrimaryKey. The read properties fetch column values by their CommonIDs, and
 * ProductFamily also asks the provider's schema loader for the family's owner.
 */
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.MetaData
{
    public interface ITableBase
    {
        string CommonID { get; }
    }

    /// <summary>
    /// A table of the data dictionary, as a component.
    /// </summary>
    public interface ITable : IComponent, ITableBase
    {
        int Key { set; }
        ProductFamilyInfo ProductFamily { get; }
    }

    public class ProductFamilyInfo
    {
        public string Name { get; set; }
        public string Owner { get; set; }
    }

    /// <summary>
    /// The component of a dd_table row, by its table_key.
    /// </summary>
    public class Table : TableComponent, ITable
    {
        internal Table(CDBProvider provider)
            : base("Welririx.MetaData.Table", DictionaryTable(), provider)
        {
        }

        /// <summary>
        /// Write-only; the value becomes the primary key the base component uses to pick its row.
        /// </summary>
        public int Key { set { PrimaryKey = value; } }

        public string CommonID { get { return (string)GetProperty("CommonID"); } }

        public ProductFamilyInfo ProductFamily
        {
            get
            {
                // Each read builds a fresh object and queries the schema loader again; Owner stays
                // null unless the loader assigns it.
                ProductFamilyInfo family = new ProductFamilyInfo { Name = (string)GetProperty("ProductFamily") };
                string owner = null;
                Provider.GetSchemaLoader().GetProductFamilyOwner(family.Name, ref owner);
                family.Owner = owner;
                return family;
            }
        }

        private static SchemaTable DictionaryTable()
        {
            SchemaTable table = new SchemaTable { Name = "dd_table", CommonID = "Table", ProductFamily = "MetaData" };
            // The GetProperty calls use these CommonIDs, so renaming one breaks the CommonID or
            // ProductFamily property.
            table.Columns.Add(new SchemaColumn { Name = "table_key", CommonID = "Key", DbType = DbType.Int32, Key = "PRIMARY" });
            table.Columns.Add(new SchemaColumn { Name = "product_family", CommonID = "ProductFamily", DbType = DbType.String });
            table.Columns.Add(new SchemaColumn { Name = "common_id", CommonID = "CommonID", DbType = DbType.String });
            table.PrimaryKeyColl.Add("table_key");
            return table;
        }
    }
}
