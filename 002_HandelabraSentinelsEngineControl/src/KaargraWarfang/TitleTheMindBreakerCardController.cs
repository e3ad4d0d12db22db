/*
 * Awards this title to a target once damage from at least H distinct sources has reached it this
 * round. Only damage since this card entered TitleDeckPlayArea counts, and distinct source cards
 * and distinct source turn takers are added together. After that, the first time each turn the
 * holding card is dealt damage, it deals itself 1 psychic damage. The FirstTimeDamage card
 * property is the only per-turn state, and it links the trigger, its response and the status text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class TitleTheMindBreakerCardController : TitleCardController<DealDamageAction>
    {
        /// <summary>
        /// This key names the per-turn flag that stops the self-damage from repeating within a
        /// turn.
        /// </summary>
        private const string FirstTimeDamage = "FirstTimeDamage";

        public TitleTheMindBreakerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            var comparer = new TargetEqualityComparer();
            GameActionCriteria = (DealDamageAction dd) =>
            {
                if (dd.Target.IsTarget)
                {
                    // Entries are matched to dd.Target with AreCardsTheSameTarget rather than by
                    // reference.
                    var damageEntries = Journal.DealDamageEntriesThisRound().Where((DealDamageJournalEntry e) => TargetEqualityComparer.AreCardsTheSameTarget(e.TargetCard, dd.Target)).Where(Journal.SinceCardWasMoved<DealDamageJournalEntry>(Card, (MoveCardJournalEntry e) => e.ToLocation == TitleDeckPlayArea));
                    int sourceCardCount = damageEntries.Where(e => e.SourceCard != null).Select(e => e.SourceCard).Distinct().Count();
                    int sourceTurnTakerCount = damageEntries.Where(e => e.SourceTurnTaker != null).Select(e => e.SourceTurnTaker).Distinct().Count();
                    // Both kinds of source add together: two distinct source cards plus one
                    // distinct source turn taker give 3, which meets an H of 3.
                    return sourceCardCount + sourceTurnTakerCount >= H;
                }
                return false;
            };
            TitleGrantedToWhom = (DealDamageAction action, List<Card> list) =>
            {
                // The damaged target receives this title, not the damage source.
                list.Add(action.Target);
                return DoNothing();
            };
            Func<string> specialString = () =>
            {
                IEnumerable<DealDamageJournalEntry> damageEntries = Journal.DealDamageEntriesThisRound();
                damageEntries = damageEntries.Where(Journal.SinceCardWasMoved<DealDamageJournalEntry>(Card, (MoveCardJournalEntry e) => e.ToLocation == TitleDeckPlayArea));
                var targetCards = damageEntries.Select(e => e.TargetCard).Distinct(comparer).ToList();

                string resultString = "";
                if (targetCards.Count() > 0)
                {
                    List<string> targetDescriptions = new List<string>();
                    foreach (Card target in targetCards)
                    {
                        // Only entries with a source card count here, so damage credited only to a
                        // turn taker, which the criteria does count, is left out of this figure.
                        int sourceCount = damageEntries.Where(e => e.SourceCard != null && TargetEqualityComparer.AreCardsTheSameTarget(e.TargetCard, target)).Select(e => e.SourceCard).Distinct(comparer).Count();
                        targetDescriptions.Add($"{target.Title}: {sourceCount} {sourceCount.ToString_SingularOrPlural("source", "sources")}");
                    }
                    resultString = targetDescriptions.ToCommaList(useWordAnd: false);
                }
                else
                {
                    resultString = $"No targets have been dealt any damage yet this round since this card entered play.";
                }
                return resultString;
            };
            Func<string> specialStringIsTrue = () => GetCardThisCardIsBelow().Title + " has been dealt damage this turn.";
            Func<string> specialStringIsFalse = () => GetCardThisCardIsBelow().Title + " has not yet been dealt damage this turn.";
            // Before the title is placed, the text lists source counts per target; afterwards it
            // reports whether the holder has taken damage yet this turn.
            SpecialStringMaker.ShowIfElseSpecialString(() => GetCardThisCardIsBelow() == null, specialString, () => HasBeenSetToTrueThisTurn(FirstTimeDamage) ? specialStringIsTrue() : specialStringIsFalse());
        }

        protected override void AddTitleGrantedTriggers()
        {
            // Fires after damage actually lands on the card below, and only while that card is in
            // play with game text, is still a target, and the flag is not yet set this turn.
            AddTrigger((DealDamageAction dd) => !HasBeenSetToTrueThisTurn(FirstTimeDamage) && dd.DidDealDamage && dd.Target == GetCardThisCardIsBelow() && GetCardThisCardIsBelow().IsInPlayAndHasGameText && GetCardThisCardIsBelow().IsTarget, DealDamageResponse, TriggerType.DealDamage, TriggerTiming.After);
        }

        private IEnumerator DealDamageResponse(DealDamageAction dd)
        {
            // The flag is set before the damage because the response damages the same card;
            // setting it later would let that hit meet the trigger again and loop.
            SetCardPropertyToTrueIfRealAction(FirstTimeDamage);
            IEnumerator coroutine = DealDamage(GetCardThisCardIsBelow(), (Card c) => c == GetCardThisCardIsBelow(), 1, DamageType.Psychic, optional: false);
            // With Unity coroutines enabled the work runs through the engine; otherwise it runs to
            // completion at once.
            if(UseUnityCoroutines)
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
