/*
 * Acts as a title earned by self-damage. Damage from a target qualifies while that source's
 * self-damage this turn, since this card entered TitleDeckPlayArea, totals less than 3, and the
 * title then goes to that source. While the title is held, four triggers track the first damage
 * action aimed at the holder each turn through firstDamageDealt. They give 1 HP once that damage
 * is actually dealt and reset the tracking at every turn start.
 */
using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
	public class TitleRecklessCardController : TitleCardController<DealDamageAction>
	{
        /// <summary>
        /// ActionIdentifier of the damage action currently tracked against the holder, or null when
        /// none is tracked. The triggers and the status text share it.
        /// </summary>
        private int? firstDamageDealt;

		public TitleRecklessCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
            TargetEqualityComparer comparer = new TargetEqualityComparer();

            // Sums the journal amounts where this source dealt damage to itself. For example,
            // self-damage of 1 and then 1 totals 2 < 3 and qualifies, while a total of 3 does not.
            GameActionCriteria = (DealDamageAction dd) => dd.DamageSource.IsTarget && Journal.DealDamageEntriesThisTurn().Where((DealDamageJournalEntry e) => e.SourceCard != null && dd.DamageSource.IsCard && dd.DamageSource.IsSameCard(e.SourceCard) && e.SourceCard == e.TargetCard).Where(Journal.SinceCardWasMoved<DealDamageJournalEntry>(Card, (MoveCardJournalEntry e) => e.ToLocation == TitleDeckPlayArea)).Sum((DealDamageJournalEntry e) => e.Amount) < 3;
            TitleGrantedToWhom = delegate(DealDamageAction action, List<Card> list)
            {
                list.Add(action.DamageSource.Card);
                return DoNothing();
            };


            SpecialStringMaker.ShowIfElseSpecialString(() => GetCardThisCardIsBelow() == null, () =>
            {
                var damageThisTurn = Journal.DealDamageEntriesThisTurn().Where((DealDamageJournalEntry e) => e.SourceCard != null && e.SourceCard == e.TargetCard).Where(Journal.SinceCardWasMoved<DealDamageJournalEntry>(Card, (MoveCardJournalEntry e) => e.ToLocation == TitleDeckPlayArea));
                // The comparer merges journal entries that refer to the same target, so each
                // target appears once, and its amount is summed with the same test.
                var sources = damageThisTurn.Where(e => e.SourceCard.IsInPlayAndHasGameText).Select(e => e.SourceCard).Distinct(comparer);

                if (sources.Count() > 0)
                {
                    List<string> pieces = new List<string>();
                    foreach (var target in sources)
                    {
                        int amount = damageThisTurn.Where(e => e.SourceCard != null && TargetEqualityComparer.AreCardsTheSameTarget(e.SourceCard, target)).Sum(e => e.Amount);
                        pieces.Add(target.Title + " has dealt themself " + amount + " damage");
                    }
                    return pieces.ToCommaList(true) + " this turn.";
                }
                else
                {
                    return "No targets have dealt themselves any damage yet this turn since this card entered play.";
                }
            }, () => firstDamageDealt.HasValue ? GetCardThisCardIsBelow().Title + " has already been dealt damage this turn." : GetCardThisCardIsBelow().Title + " has not yet been dealt damage this turn.");
		}

        protected override void AddTitleGrantedTriggers()
        {
            // When {BottomCardName} is dealt damage, remember the damage's ActionIdentifier
            AddTrigger((DealDamageAction dd) => !firstDamageDealt.HasValue && !dd.IsPretend && dd.Target == GetCardThisCardIsBelow(), SetFirstDamageResponse, TriggerType.Other, TriggerTiming.Before);

            // If the stored damage was not dealt, clear it
            AddTrigger((DealDamageAction dd) => firstDamageDealt.HasValue && firstDamageDealt.Value == dd.ActionIdentifier && !dd.DidDealDamage, ClearFirstDamageResponse, TriggerType.Other, TriggerTiming.After);

            // When {BottomCardName} is dealt damage by its stored action, gain 1HP
            AddTrigger((DealDamageAction dd) => firstDamageDealt.HasValue && firstDamageDealt.Value == dd.ActionIdentifier && dd.DidDealDamage && dd.Target == GetCardThisCardIsBelow(), GainHPResponse, TriggerType.GainHP, TriggerTiming.After);

            // At the start of each turn, clear the stored first damage
            AddStartOfTurnTrigger((TurnTaker tt) => true, ClearFirstDamageResponse, TriggerType.Other);
        }

        private IEnumerator SetFirstDamageResponse(DealDamageAction dd)
        {
            Log.Debug(dd.ActionIdentifier.ToString());
            firstDamageDealt = dd.ActionIdentifier;
            yield return null;
        }

        /// <summary>
        /// Takes a GameAction so it can serve both the trigger for damage that was not dealt and
        /// the start-of-turn trigger.
        /// </summary>
        private IEnumerator ClearFirstDamageResponse(GameAction a)
        {
            Log.Debug(a.ActionIdentifier.ToString());
            firstDamageDealt = null;
            yield return null;
        }

        private IEnumerator GainHPResponse(DealDamageAction dd)
        {
            Log.Debug(dd.ActionIdentifier.ToString());
            // Gain 1HP
            IEnumerator coroutine = GainHP(GetCardThisCardIsBelow(), 1);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

	}
}
