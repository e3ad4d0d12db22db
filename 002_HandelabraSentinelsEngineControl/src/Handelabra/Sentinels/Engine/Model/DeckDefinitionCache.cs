/*
 * Builds one DeckDefinition per identifier on first request and returns that same instance on
 * every later request, so all callers share it.
 */
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Model
{
    public static class DeckDefinitionCache
    {
        /// <summary>
        /// A null identifier makes ContainsKey throw ArgumentNullException.
        /// </summary>
        private static Dictionary<string, DeckDefinition> _cache = new Dictionary<string, DeckDefinition>();

        public static DeckDefinition GetDeckDefinition(string identifier)
        {
            DeckDefinition result = null;
            if (!_cache.ContainsKey(identifier))
            {
                result = new DeckDefinition(identifier);
                _cache[identifier] = result;
            }
            else
            {
                result = _cache[identifier];
            }
            return result;
        }
    }
}
