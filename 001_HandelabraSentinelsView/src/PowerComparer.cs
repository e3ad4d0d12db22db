/*
 * Treats two powers as equal when their descriptions match, and hashes the description so hashed
 * collections agree.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
    public class PowerComparer : IEqualityComparer<Power>
    {
        public bool Equals(Power x, Power y)
        {
            return x.Description == y.Description;
        }

        public int GetHashCode(Power obj)
        {
            return obj.Description.GetHashCode();
        }
    }
}
