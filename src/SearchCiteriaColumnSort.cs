/*
 * Orders schema columns by ascending UseSearchOrder for sorts that take a non-generic IComparer.
 */
using System;
using System.Collections;

namespace Welririx.Search
{
    public class SearchCiteriaColumnSort : IComparer
    {
        public int Compare(object x, object y)
        { 
            return ((Welririx.Core.Data.SchemaColumn)x).UseSearchOrder.CompareTo(((Welririx.Core.Data.SchemaColumn)y).UseSearchOrder);
        }
    }
}
