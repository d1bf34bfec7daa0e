/*
 * Supplies a string comparer that matches keys by ordinal, case-insensitive equality and hashes
 * the upper-cased text, so strings that differ only in case hash alike.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Cynotor.Ng.Portal.Private
{
    #region Compare on Key, but ignore case
    class CaseInsensitiveFastComparer : IEqualityComparer<string>
    {
        public bool Equals(string x, string y)
        {
            return string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(string obj)
        {
            return obj.ToUpper().GetHashCode();
        }
    }
    #endregion

}
