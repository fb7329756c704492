/*
 * Orders schema columns by ascending ShowSearchOrder for sorts that take a non-generic IComparer.
 */
using System;
using System.Collections;

namespace Welririx.Search
{
    public class SearchGridColumnSort : IComparer
    {
        public int Compare(object x, object y)
        { 
            return ((Welririx.Core.Data.SchemaColumn)x).ShowSearchOrder.CompareTo(((Welririx.Core.Data.SchemaColumn)y).ShowSearchOrder);
        }
    }
}
