/*
 * Plays a card that picks the hero target with the most cards in play, hits it twice from the
 * villain character card, then destroys one of that target's owner's ongoing or equipment cards.
 * The first damage action goes to the target search along with the selection. The search result
 * list is then shared by the damage step and the destruction step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class TurnTheTablesCardController : CardController
    {

        public TurnTheTablesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            List<DealDamageAction> damageInfo = new List<DealDamageAction>();
            damageInfo.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 2, DamageType.Melee));
            damageInfo.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 2, DamageType.Lightning));
            List<Card> storedResults = new List<Card>();
            IEnumerator coroutine = FindHeroTargetWithMostCardsInPlay(storedResults, SelectionType.SelectTarget, 1, 1, null, null, damageInfo.First());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // The predicate matches only the card the search stored, so both instances hit that
            // one target: 2 melee, then 2 lightning.
            coroutine = DealMultipleInstancesOfDamage(damageInfo, (Card c) => storedResults.Contains(c));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // The owner of the chosen target decides whose cards the next step may destroy.
            TurnTaker hero = storedResults.First().Owner;
            if (hero != null)
            {
                // The criteria match cards owned by that hero that are ongoing or equipment, and
                // the count is 1. DecisionMaker makes the choice.
                coroutine = SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => c.Owner == hero && (c.IsOngoing || IsEquipment(c)), "hero ongoing or equipment", true, false), new int?(1), false, null);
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
