// Replacement for the maker's HfxCore ListExtensions: copies a sequence into a new list.
using System.Collections.Generic;

namespace HfxCore
{
    public static class ListExtensions
    {
        /// <summary>A new list holding the items in order.</summary>
        public static List<T> ToList<T>(IEnumerable<T> items)
        {
            return new List<T>(items);
        }
    }
}
