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

        /// <summary>Rows in effect now: effective by now and not expired.</summary>
        public CoreOperativeTemplateBuilder<T> AddEffectiveOnly()
        {
            return AddEffectiveInclusion(null).AddExpireExclusion(null);
        }

        /// <summary>Rows effective by now, on the column effDateCommonId or EffectiveDate.</summary>
        public CoreOperativeTemplateBuilder<T> AddEffectiveInclusion(string effDateCommonId)
        {
            m_operatives.Add(new IDOperativeByCommonID(m_family, Bind(effDateCommonId, "EffectiveDate"),
                ComparisonOperator.LessThanOrEqual, DateTime.Now));
            return this;
        }

        /// <summary>Rows without an expire date or expiring later than now.</summary>
        public CoreOperativeTemplateBuilder<T> AddExpireExclusion(string expDateCommonId)
        {
            string bind = Bind(expDateCommonId, "ExpireDate");
            IDOpNestCollection notExpired = new IDOpNestCollection { AnyOf = true };
            notExpired.Collection.Add(new IDOperativeByCommonID(m_family, bind, ComparisonOperator.Equals, null));
            notExpired.Collection.Add(new IDOperativeByCommonID(m_family, bind, ComparisonOperator.GreaterThan, DateTime.Now));
            m_operatives.Add(notExpired);
            return this;
        }

        public DBOperativeCollection BuildOperatives() { return m_operatives; }

        private string Bind(string commonId, string defaultCommonId)
        {
            return m_table + "." + (string.IsNullOrEmpty(commonId) ? defaultCommonId : commonId);
        }
    }
}
