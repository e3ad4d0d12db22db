using System.Collections;
using System.Linq;

using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// Swaps a turn taker for a new one built from an identifier and promo identifier, keeping its
    /// controller position, play index, attached cards and play area.
    /// </summary>
    public class ReplaceTurnTakerAction : GameAction
    {
        public ReplaceTurnTakerAction(GameController gameController, TurnTaker currentTurnTaker, string newTurnTakerIdentifier, string newPromoIdentifier)
            : base(gameController)
        {
            OldTurnTaker = currentTurnTaker;
            NewTurnTakerIdentifier = newTurnTakerIdentifier;
            NewTurnTakerPromoIdentifier = newPromoIdentifier;
        }

        public ReplaceTurnTakerAction(CardSource cardSource, TurnTaker currentTurnTaker, string newTurnTakerIdentifier, string newPromoIdentifier)
            : this(cardSource.GameController, currentTurnTaker, newTurnTakerIdentifier, newPromoIdentifier)
        {
            this.CardSource = cardSource;
        }

        public TurnTaker OldTurnTaker { get; private set; }

        public TurnTaker NewTurnTaker { get; private set; }

        public string NewTurnTakerIdentifier { get; private set; }

        public string NewTurnTakerPromoIdentifier { get; private set; }

        protected override IEnumerator DoActionOnSuccess()
        {
            TurnTakerController oldTurnTakerController = GameController.FindTurnTakerController(OldTurnTaker);

            // Get the old play index if necessary
            int? oldPlayIndex = oldTurnTakerController.CharacterCard.PlayIndex;

            // Move all the cards in the old collection to the outofgame and remove their triggers
            foreach (Card card in OldTurnTaker.GetAllCards())
            {
                OldTurnTaker.MoveCard(card, OldTurnTaker.OutOfGame);
                // Triggers are removed so the old cards cannot react to anything after leaving.
                GameController.FindCardController(card).RemoveAllTriggers();
            }

            // record the position of the old turn taker controller
            int? oldTurnTakerControllerIndex = GameController.TurnTakerControllers.IndexOf(oldTurnTakerController);

            // remove the old turn taker controller
            GameController.RemoveTurnTakerController(OldTurnTaker);

            NewTurnTaker = GameController.Game.ReplaceTurnTaker(OldTurnTaker, NewTurnTakerIdentifier, NewTurnTakerPromoIdentifier);

            Log.Debug(LogName.GameController, OldTurnTaker.Name + " is replaced with " + (NewTurnTaker != null && NewTurnTaker.CharacterCard != null ? NewTurnTaker.CharacterCard.Title : NewTurnTakerIdentifier) + "!");

            if (NewTurnTaker != null)
            {
                // Move all attached cards to the new turn taker
                if (OldTurnTaker.CharacterCard != null && NewTurnTaker.CharacterCard != null)
                {
                    // Only cards owned by others are carried over; ToList snapshots the cards
                    // because moving them changes the location being read.
                    foreach (Card card in OldTurnTaker.CharacterCard.NextToLocation.Cards.Where(c => c.Owner != OldTurnTaker).ToList())
                    {
                        OldTurnTaker.MoveCard(card, NewTurnTaker.CharacterCard.NextToLocation);
                    }
                    foreach (Card card in OldTurnTaker.CharacterCard.UnderLocation.Cards.Where(c => c.Owner != OldTurnTaker).ToList())
                    {
                        OldTurnTaker.MoveCard(card, NewTurnTaker.CharacterCard.UnderLocation);
                    }
                    foreach (Card card in OldTurnTaker.CharacterCard.BelowLocation.Cards.Where(c => c.Owner != OldTurnTaker).ToList())
                    {
                        OldTurnTaker.MoveCard(card, NewTurnTaker.CharacterCard.BelowLocation);
                    }
                }

                // Move the play area to the new turn taker
                OldTurnTaker.PlayArea.Cards.ToList().ForEach(c => { OldTurnTaker.MoveCard(c, NewTurnTaker.PlayArea); });

                // Send all ani  attachments (attached to cards owned by other systems) to trash
                foreach (Card card in OldTurnTaker.GetAllCards()
                                                  .Where(c => c.Owner != OldTurnTaker)
                                                  .SelectMany(c => c.NextToLocation.Cards.Union(c.UnderLocation.Cards).Union(c.BelowLocation.Cards))
                                                  .ToList())
                {
                    OldTurnTaker.MoveCard(card, card.Owner.Trash);
                }

                // Add the new turn taker controller and make it have the identical index that the old one had
                // CardControllers are instantiated right away, delayqueues are used later on to get the triggers to play at the right time.
                TurnTakerController ttc = GameController.AddTurnTakerController(NewTurnTaker, oldTurnTakerControllerIndex);
                if (oldPlayIndex != null && ttc.CharacterCard != null)
                {
                    ttc.CharacterCard.PlayIndex = oldPlayIndex.Value;
                }
                // Triggers go on only after the play index is restored and the controller is back
                // in its slot.
                ttc.AddTriggers();

                //Get the character card controller added
                foreach (CharacterCardController cc in ttc.CharacterCardControllers)
                {
                    cc.AddStartOfGameTriggers();
                    cc.AddBaseTriggers();
                    cc.AddTriggers();
                }
            }

            yield return null;
        }
    }
}
