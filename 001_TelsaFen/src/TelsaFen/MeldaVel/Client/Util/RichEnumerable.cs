/*
 * Enumerable helpers treating null as empty, plus conversion between long sequences and
 * comma-separated text.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Util
{
    public static class RichEnumerable
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
        {
            if (enumerable == null) return true;

            // For collections the Count property answers without enumerating the source.
            var collection = enumerable as ICollection<T>;
            if (collection != null)
                return collection.Count < 1;
            
            return !enumerable.Any();
        }

        public static int CountSafe<T>(this IEnumerable<T> enumerable)
        {
            if (enumerable == null) return 0;
            // A sequence that is not an IList is copied into a list to count it, which runs a lazy
            // query in full once.
            var list = (enumerable as IList<T>) ?? enumerable.ToList();
            return list.IsNullOrEmpty() ? 0 : list.Count;
        }
        
        public static string SerializeAsLongString(this IEnumerable<long> enumerable)
        {
            // For example, 1, 22 and 3 become "1,22,3".
            return string.Join(",", enumerable.Select(x => x.ToString()).ToArray());
        }

        public static IEnumerable<long> DeserializeAsLongEnumerable(this string str)
        {
            // Select is lazy, so parse errors surface only on enumeration; an empty string splits
            // into one empty token, which long.Parse rejects.
            return str.Split(',').Select(long.Parse).AsEnumerable();
        }
    }
}
