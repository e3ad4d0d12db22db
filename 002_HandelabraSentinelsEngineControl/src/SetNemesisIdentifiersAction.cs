/*
 * Game action that hands a card its nemesis identifiers: construction holds the target card
 * controller and the identifier sequence, and success passes that sequence to the card's
 * SetNemesisIdentifiers.
 */
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SetNemesisIdentifiersAction : GameAction
    {
        public SetNemesisIdentifiersAction(GameController gameController, CardController cardToUpdate, IEnumerable<string> nemesisIdentifiers)
            : base(gameController)
        {
            CardToUpdate = cardToUpdate;
            NemesisIdentifiers = nemesisIdentifiers;
        }

        public SetNemesisIdentifiersAction(CardSource cardSource, CardController cardToUpdate, IEnumerable<string> nemesisIdentifiers)
            : this(cardSource.GameController, cardToUpdate, nemesisIdentifiers)
        {
            this.CardSource = cardSource;
        }

        public CardController CardToUpdate { get; set; }
        /// <summary>
        /// Kept as given, not copied here; a lazy sequence is enumerated only by what the card does
        /// with it.
        /// </summary>
        public IEnumerable<string> NemesisIdentifiers { get; set; }

        public override string ToString()
        {
            // Reads CardToUpdate.Card, so a card controller must be set.
            return string.Format("[SetNemesisIdentifiersAction: CardUpdated={0}", CardToUpdate.Card.Title + "]");
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            CardToUpdate.Card.SetNemesisIdentifiers(NemesisIdentifiers);

            yield return null;
        }
    }
}
