using System;
using Welririx.Core.Data;

namespace Welririx.Core.Data.Operatives
{
    /// <summary>
    /// Creates operative template builders for a table.
    /// </summary>
    public class OperativeTemplateService
    {
        public static T Create<T>(string productFamily, string tableName)
        {
            return (T)Activator.CreateInstance(typeof(T), productFamily, tableName);
        }
    }

    /// <summary>
    /// Builds the where operatives of the common effective and expire rules of a table.
    /// </summary>
    public class CoreOperativeTemplateBuilder<T>
    {
        private readonly string m_family;
        private readonly string m_table;
        private readonly DBOperativeCollection m_operatives = new DBOperativeCollection();

        public CoreOperativeTemplateBuilder(string productFamily, string tableName)
        {
            m_family = productFamily;
            m_table = tableName;
        }

        public CoreOperativeTemplateBuilder<T> AddEffectiveOnly() { throw new NotImplementedException("[data]"); }

        public CoreOperativeTemplateBuilder<T> AddEffectiveInclusion(string effDateCommonId) { throw new NotImplementedException("[data]"); }

        public CoreOperativeTemplateBuilder<T> AddExpireExclusion(string expDateCommonId) { throw new NotImplementedException("[data]"); }

        public DBOperativeCollection BuildOperatives() { return m_operatives; }
    }
}
