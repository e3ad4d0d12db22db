/*
 * Compares the number of in-play attractions with active character cards, both in the card's
 * status text and at the start of its owner's turn, where it plays the top card of the owner's
 * deck if attractions are fewer.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.MMFFCC
{
    public class AbandonedBigTopCardController : CardController
    {
        public AbandonedBigTopCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			Func<string> specialString = () => {
				// Attractions must be in play with game text; the character count takes every
				// active character card, hero or villain alike.
				int numAttractions = this.FindCardsWhere(c => c.IsInPlayAndHasGameText && c.IsAttraction).Count();
				if (numAttractions > 0) {
					int numDifference = numAttractions - this.FindCardsWhere(c => c.IsCharacter && c.IsActive).Count();
					string message = "";
					if (numDifference == 0) {
						message = "There are as many attractions in play as there are active character cards.";
					}
					else
					{
						// Only the direction of the gap is reported, not its size: 4 attractions
						// against 3 characters reads "more", and 2 against 3 reads "fewer".
						string less = numDifference > 0 ? "more" : "fewer";
						message = string.Format("There are {0} attractions in play than active character cards.", less);
					}
					return message;
				}
				return "There are no attractions in play.";
			};
			this.SpecialStringMaker.ShowSpecialString(specialString);
		}

        public override void AddTriggers()
        {
            // Fires only at the start of the owner's own turn.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, PlayCardResponse, TriggerType.PlayCard);
        }
		
		private IEnumerator PlayCardResponse(PhaseChangeAction phaseChange)
        {
			// Both counts are taken fresh when the trigger fires. With 2 attractions and 3 active
			// characters the top card is played; at 3 and 3 nothing happens.
			int attractionCount = this.FindCardsWhere(c => c.IsAttraction && c.IsInPlayAndHasGameText).Count();
			int activeHeroes = this.FindCardsWhere(c => c.IsCharacter && c.IsActive).Count();

			Log.Debug("There are " + attractionCount + " attractions in play, and " + activeHeroes + " active characters.");
            if (attractionCount < activeHeroes) {
                IEnumerator coroutine = base.PlayTopCardOfDeck(base.TurnTakerController, false, 1, false, null, null, null, false, null, false, false, true);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
