/*
 * Equality comparer that judges two values by a key taken from each. Hash-based collections and
 * set operations then treat values as duplicates when their keys match under the key type's
 * default comparer.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelsaFen.MeldaVel.Client.Scenes
{
    public class KeyComparer<TK, TV> : IEqualityComparer<TV>
    {
        private readonly Func<TV, TK> keySelector;

        public KeyComparer([JetBrains.Annotations.NotNull] Func<TV, TK> keySelector)
        {
            if (null == keySelector)
                throw new ArgumentNullException("keySelector");

            this.keySelector = keySelector;
        }

        /// <summary>
        /// The selector runs on both arguments, null ones included. Hash codes come from the same
        /// key, so values that compare equal always hash alike.
        /// </summary>
        public bool Equals(TV x, TV y)
        {
            var kx = keySelector.Invoke(x);
            var ky = keySelector.Invoke(y);
            return EqualityComparer<TK>.Default.Equals(kx, ky);
        }

        public int GetHashCode(TV obj)
        {
            var key = keySelector.Invoke(obj);
            return EqualityComparer<TK>.Default.GetHashCode(key);
        }
    }
}
