using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
	/// <summary>
	/// Drug that punishes every power use, whoever uses it, with damage and a mill.
	/// </summary>
	public class PL626CompoundXiCardController : DrugCardController
	{
		public PL626CompoundXiCardController (Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

        public override void AddTriggers()
        {
            //Each time a power is used, Spite deals that hero 2 toxic damage and that player discards the top 5 cards of their deck.
            Func<UsePowerAction, bool> criteria = (UsePowerAction p) => true;
            AddTrigger(criteria, DealDamageAndDiscardFromDeckResponse, new TriggerType[] { TriggerType.DealDamage, TriggerType.DiscardCard }, TriggerTiming.After);
        }

        private IEnumerator DealDamageAndDiscardFromDeckResponse(UsePowerAction usePower)
        {
            //Try to find the Hero that used the power if they are using multiple character cards
            Card heroTarget = null;
            // A power on a hero character card of a multi-character team hits that same character
            // without asking; in every other case a character is chosen.
            if (usePower.Power.TurnTakerController.HasMultipleCharacterCards && usePower.Power.CardController.Card.IsHeroCharacterCard
                && usePower.Power.TurnTakerController.TurnTaker == usePower.Power.CardController.Card.Owner)
                heroTarget = usePower.Power.CardController.Card;
            
            if(heroTarget == null)
            {
                //Select a character target to deal the target 2 toxic damage.
                List<Card> storedResults = new List<Card>();
                IEnumerator routine = FindCharacterCardToTakeDamage(usePower.Power.TurnTakerController.TurnTaker, storedResults, CharacterCard, 2, DamageType.Toxic);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(routine);
                }
                else
                {
                    GameController.ExhaustCoroutine(routine);
                    yield return null;
                }
                // If no character can be chosen, the damage is skipped but the 5-card discard
                // still happens.
                heroTarget = storedResults.FirstOrDefault();
            }

            //Deal 2 Toxic damage if target was selected
            if (heroTarget != null)
            {
                IEnumerator routine = DealDamage(CharacterCard, heroTarget, 2, DamageType.Toxic);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(routine);
                }
                else
                {
                    GameController.ExhaustCoroutine(routine);
                    yield return null;
                }
            }

            //Discard the top 5 cards
            IEnumerator discardRoutine = DiscardCardsFromTopOfDeck(usePower.Power.TurnTakerController, 5);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(discardRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(discardRoutine);
                yield return null;
            }
            yield break;
        }
    }
}
