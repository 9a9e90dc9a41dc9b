/*
 * Dictionary extensions that treat a null dictionary as empty instead of throwing.
 */
using System.Collections.Generic;

namespace TelsaFen.MeldaVel.Client.Util
{
    public static class RichDictionary
    {
        public static bool ContainsKeySafe<T,V>(this Dictionary<T,V> dictionary, T key)
        {
            return (dictionary != null) && (dictionary.ContainsKey(key));
        }
        
        /// <summary>
        /// On a null dictionary a new one holding only this pair is returned, so callers must keep
        /// the return value; otherwise the pair overwrites any existing value for the key.
        /// </summary>
        public static Dictionary<T,V> PutSafe<T,V>(this Dictionary<T,V> dictionary, T key, V value)
        {
            if (dictionary != null)
            {
                dictionary[key] = value;
                return dictionary;
            }
            return new Dictionary<T, V>{ { key, value } };
        }

        /// <summary>
        /// Returns default(V), such as null or 0, when the dictionary is null or lacks the key.
        /// </summary>
        public static V GetSafe<T,V>(this Dictionary<T,V> dictionary, T key)
        {
            if (dictionary != null && dictionary.ContainsKeySafe(key))
                return dictionary[key];
            
            return default(V);
        }
    }
}
