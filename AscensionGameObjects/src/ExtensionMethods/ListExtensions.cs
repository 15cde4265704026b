using System;
using System.Collections.Generic;

namespace Ascension.ExtensionMethods
{
    /// <summary>
    /// List helpers called in static form; each hands on to List&lt;T&gt;.
    /// </summary>
    public static class ListExtensions
    {
        public static int RemoveAll<T>(List<T> list, Predicate<T> match)
        {
            return list.RemoveAll(match);
        }

        public static T Find<T>(List<T> list, Predicate<T> match)
        {
            return list.Find(match);
        }
    }
}
