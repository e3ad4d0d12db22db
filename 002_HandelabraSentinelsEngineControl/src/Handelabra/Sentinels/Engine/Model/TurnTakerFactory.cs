/*
 * Looks up a deck definition by identifier and builds a HeroTurnTaker for hero decks or a plain
 * TurnTaker for every other kind, passing the same setup arguments to either.
 */
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Model
{
    public static class TurnTakerFactory
    {
        public static TurnTaker CreateInstance(Game game, string identifier, string promoIdentifier, HashSet<string> foilCardIdentifiers, bool advanced, IEnumerable<string> characterPromoIdentifiers, bool challenge)
        {
            DeckDefinition deckDefinition = DeckDefinitionCache.GetDeckDefinition(identifier);
            // Only the Hero kind has its own case; villain, environment and any other kind fall
            // through to TurnTaker.
            switch (deckDefinition.Kind)
            {
                case DeckDefinition.DeckKind.Hero:
                    return new HeroTurnTaker(game, deckDefinition, promoIdentifier, foilCardIdentifiers, advanced, characterPromoIdentifiers, challenge);
            }
            return new TurnTaker(game, deckDefinition, promoIdentifier, foilCardIdentifiers, advanced, characterPromoIdentifiers, challenge);
        }
    }
}
