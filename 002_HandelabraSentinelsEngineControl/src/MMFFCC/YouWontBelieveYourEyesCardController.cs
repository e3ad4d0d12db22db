/*
 * At the start of this card's own turn, character cards deal themselves psychic damage equal to
 * the number of Attractions in play with game text. The card destroys itself when fewer than 5
 * distinct targets actually took damage. The damage actions are collected in storedDamage so that
 * the count can be made after the damage resolves.
 */
using System;
using System.Linq;
using Handelabra;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MMFFCC
{
    public class YouWontBelieveYourEyesCardController : CardController
    {
        public YouWontBelieveYourEyesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            base.AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }

        IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Character cards deal themselves psychic damage equal to the number of Attractions in play.
            int attractionCount = FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsAttraction).Count();
            Log.Debug("There are " + attractionCount + " attractions in play.");

            // attractionCount is fixed before any damage, so cards leaving play during the damage
            // do not change the amount.
            List<DealDamageAction> storedDamage = new List<DealDamageAction>();

            IEnumerator coroutine = DealDamageToSelf(
                (Card c) => c.IsCharacter,
                attractionCount,
                DamageType.Psychic,
                false,
                storedDamage
            );
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // If fewer than 5 targets take damage this way, destroy this card.
            if (storedDamage.Where((DealDamageAction dd) => dd.DidDealDamage && dd.Target != null).Select((DealDamageAction dd) => dd.Target).Distinct().Count() < 5)
            {
                // Reached when fewer than 5 distinct targets took damage. Only actions that dealt
                // damage to a non-null target count, and Distinct counts each target once. For
                // example, 4 damaged character cards give 4, which is under 5, so the card is
                // destroyed.
                coroutine = DestroyCard(
                    Card, 
                    false, 
                    overrideOutput: $"Fewer than 5 targets took damage from {Card.Title}, so it is destroyed!"
                );
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }

            yield break;
        }
    }
}
