namespace Welririx.Search
{
	using System.Collections;
	using Welririx.Core;
	using Welririx.Core.Data;

  /// <summary>
  /// The part of SearchApplet that adds the tables of its where operatives to the query.
  /// </summary>
  public partial class SearchApplet
  {
    /// <summary>
    /// Adds the table of each common-ID operative in m_Wheres, nested collections included,
    /// to the query once.
    /// </summary>
    private Result CheckWhereOperatives(bool IsUnionSearch, SqlBuilder Builder, ArrayList ComponentCollection)
    {
        return this.CheckWhereOperatives(IsUnionSearch, this.m_Wheres, Builder, ComponentCollection);
    }

    private Result CheckWhereOperatives(bool IsUnionSearch, DBOperativeCollection Wheres, SqlBuilder Builder,
                                        ArrayList ComponentCollection)
    {
        Result res = Result.Success;

        foreach (IDOperative op in Wheres)
        {
            if (res.HasFailed)
                break;

            if (op is IDOperativeByCommonID)
                res = this.CheckIndividualWhereOperative(IsUnionSearch, (IDOperativeByCommonID)op, Builder, ComponentCollection);
            else if (op is IDOpNestCollection)
                res = this.CheckWhereOperatives(IsUnionSearch, ((IDOpNestCollection)op).Collection, Builder, ComponentCollection);
        }

        return res;
    }
  }
}
