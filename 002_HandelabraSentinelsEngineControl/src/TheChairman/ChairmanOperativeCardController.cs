/*
 * Base for this namespace's card controllers, giving subclasses two shared lookups: the owning
 * turn taker's character card, and the card with identifier "TheOperative" in the same turn taker.
 */
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    public abstract class ChairmanOperativeCardController : CardController
    {
        public ChairmanOperativeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public Card TheChairmanCharacterCard
        {
            get
            {
                return CharacterCard;
            }
        }

        public Card TheOperativeCharacterCard
        {
            get
            {
                // Resolved by identifier on every read; nothing is cached.
                return TurnTaker.GetCardByIdentifier("TheOperative");
            }
        }
    }
}
