/*
 * Plays a card that finds the hero target with the most cards in play and has the villain
 * character card deal it 3 melee damage. It then adds a status effect that raises damage from
 * villain sources by 1 until the start of this turn taker's next turn. The search and the damage
 * share one result list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class VengefulAssaultCardController : CardController
    {

        public VengefulAssaultCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            List<Card> storedResults = new List<Card>();
            // This action goes only to the target search alongside the selection. The damage
            // itself is dealt by the separate DealDamage call below.
            DealDamageAction action = new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 3, DamageType.Melee);
            IEnumerator coroutine = FindHeroTargetWithMostCardsInPlay(storedResults, SelectionType.SelectTarget, 1, 1, null, null, action);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // The predicate limits the 3 melee damage to the card the search stored.
            coroutine = DealDamage(CharacterCard, (Card c) => storedResults.Contains(c), 3, DamageType.Melee);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Adds 1 to each matching damage, so a 3 becomes 4.
            IncreaseDamageStatusEffect statusAffect = new IncreaseDamageStatusEffect(1);
            // Only damage whose source is a villain is raised.
            statusAffect.SourceCriteria.IsVillain = new bool?(true);
            statusAffect.UntilStartOfNextTurn(TurnTaker);
            coroutine = AddStatusEffect(statusAffect);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
