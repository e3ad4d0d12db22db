/*
 * Treats two choosable texts as equal when their Description strings match, and hashes that same
 * Description so hash-based collections stay consistent with equality.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
    public class ChoosableComparer : IEqualityComparer<IChoosableText>
    {
        #region IEqualityComparer implementation

        public bool Equals(IChoosableText x, IChoosableText y)
        {
            return x.Description == y.Description;
        }

        public int GetHashCode(IChoosableText obj)
        {
            return obj.Description.GetHashCode();
        }

        #endregion
    }
}
