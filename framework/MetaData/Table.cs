using Welririx.Core;
using Welririx.Core.Business;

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
}
