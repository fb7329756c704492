using System;
using System.Collections;
using System.Collections.Generic;

namespace Welririx.Core.Data
{
    /// <summary>
    /// How a where operative compares; the date words are aliases of the plain ones.
    /// </summary>
    public enum ComparisonOperator
    {
        Equals,
        Eq = Equals,
        Like,
        In,
        GreaterThan,
        LaterThan = GreaterThan,
        GreaterThanOrEqual,
        LaterThanOrEqual = GreaterThanOrEqual,
        LessThan,
        EarlierThan = LessThan,
        LessThanOrEqual,
        EarlierThanOrEqual = LessThanOrEqual
    }

    public enum OrderByDirection
    {
        Ascending,
        Descending
    }

    /// <summary>
    /// How a union part joins the query: Standard (also Union) is UNION, UnionAll is UNION ALL.
    /// </summary>
    public enum UnionType
    {
        Standard,
        Union = Standard,
        UnionAll
    }

    public enum CardinalityRelation
    {
        OneToOne,
        OneToMany
    }

    /// <summary>
    /// One operative of a query: a select column, a where condition or an order-by column.
    /// </summary>
    public class IDOperative
    {
        public virtual object Value { get; set; }
    }

    /// <summary>
    /// The product family of an operative's table.
    /// </summary>
    public class ProductFamilyAndTable
    {
        public string sProductFamily;
    }

    /// <summary>
    /// An operative on a bind: "Table.Column", or a path "Table.Relation.….Column" through
    /// foreign-key columns, in a product family.
    /// </summary>
    public class IDOperativeByCommonID : IDOperative
    {
        public IDOperativeByCommonID(string family, string commonId)
        {
            ProductFamilyAndTableArray = new[] { new ProductFamilyAndTable { sProductFamily = family } };
            QualifiedCommonID = commonId;
        }

        public IDOperativeByCommonID(string family, string commonId, OrderByDirection direction)
            : this(family, commonId)
        {
            Direction = direction;
        }

        public IDOperativeByCommonID(string family, string commonId, ComparisonOperator comparison, object value)
            : this(family, commonId)
        {
            Comparison = comparison;
            Value = value;
        }

        public ProductFamilyAndTable[] ProductFamilyAndTableArray { get; private set; }

        public string QualifiedCommonID { get; private set; }

        public ComparisonOperator Comparison { get; set; }

        public OrderByDirection Direction { get; private set; }
    }

    /// <summary>
    /// A group of where operatives, put in parentheses; all must hold, or any one when AnyOf.
    /// </summary>
    public class IDOpNestCollection : IDOperative
    {
        private readonly DBOperativeCollection m_collection = new DBOperativeCollection();

        public DBOperativeCollection Collection { get { return m_collection; } }

        internal bool AnyOf { get; set; }
    }

    /// <summary>
    /// A where operative of a kind the module only tells apart; the builder cannot render it.
    /// </summary>
    public class IDOpSpecial : IDOperative
    {
    }

    /// <summary>
    /// An ordered list of operatives; a nested collection added to it keeps its own group.
    /// </summary>
    public class DBOperativeCollection : List<IDOperative>
    {
        public void Add(DBOperativeCollection operatives)
        {
            IDOpNestCollection nest = new IDOpNestCollection();
            nest.Collection.AddRange(operatives);
            Add(nest);
        }

        /// <summary>Selects DISTINCT when the query joins a one-to-many relation.</summary>
        public bool ApplyDistinctIfNeeded { get; set; }

        /// <summary>Selects DISTINCT whatever the joins.</summary>
        public bool IsDistinctSelection { get; set; }
    }

    public class UnionListItem
    {
        public UnionListItem(DBOperativeCollection item, UnionType type)
        {
            Item = item;
            Type = type;
        }

        public DBOperativeCollection Item { get; private set; }

        public UnionType Type { get; private set; }
    }

    public class UnionList : List<UnionListItem>
    {
    }

    public class NullDefault
    {
        /// <summary>The value of an empty date.</summary>
        public static readonly DateTime DateTimeDefault = DateTime.MinValue;
    }
}
