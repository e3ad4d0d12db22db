/*
 * Watches damage dealt by targets, and once one source has hit more than one distinct hero target
 * and more than one distinct villain target this turn, it names that source as the card to receive
 * this title. Only damage since this card's latest move into TitleDeckPlayArea counts. The
 * constructor wires the qualifying test, the recipient and a progress string, and all of them read
 * the damage journal rather than keeping state of their own. Once the title is placed, the card
 * this card sits below deals 1 more damage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class TitleTheIndiscriminateCardController : TitleCardController<DealDamageAction>
    {
        public TitleTheIndiscriminateCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Targets are counted with TargetEqualityComparer rather than default equality, so
            // repeated journal entries for one target collapse to a single count.
            var comparer = new TargetEqualityComparer();
            GameActionCriteria = (DealDamageAction dd) =>
            {
                if (dd.DamageSource.IsTarget)
                {
                    // A source that is not a card matches no entries, so the counts below stay at
                    // zero and the test fails.
                    IEnumerable<DealDamageJournalEntry> damageEntries = Journal.DealDamageEntriesThisTurn().Where((DealDamageJournalEntry e) => e.SourceCard != null && dd.DamageSource.IsCard && dd.DamageSource.IsSameCard(e.SourceCard) && (e.TargetCard.IsHero || e.TargetCard.IsVillain)).Where(Journal.SinceCardWasMoved<DealDamageJournalEntry>(Card, (MoveCardJournalEntry e) => e.ToLocation == TitleDeckPlayArea));
                    var damagedTargets = damageEntries.Select(e => e.TargetCard).Distinct(comparer);
                    // Both counts must exceed one: a source that hit heroes A and B but only
                    // villain X gives 2 and 1, so the test fails until a second villain is hit.
                    return damagedTargets.Where(e => e.IsHero).Count() > 1 && damagedTargets.Where(e => e.IsVillain).Count() > 1;
                }
                return false;
            };
            TitleGrantedToWhom = (DealDamageAction action, List<Card> list) =>
            {
                list.Add(action.DamageSource.Card);
                return DoNothing();
            };
            Func<string> specialString = () =>
            {
                string resultString = "";
                var damageEntries = Journal.DealDamageEntriesThisTurn().Where((DealDamageJournalEntry e) => e.TargetCard.IsHero || e.TargetCard.IsVillain).Where(Journal.SinceCardWasMoved<DealDamageJournalEntry>(Card, (MoveCardJournalEntry e) => e.ToLocation == TitleDeckPlayArea));
                var sourceCards = damageEntries.Where(e => e.SourceCard != null && e.SourceCard.IsInPlayAndHasGameText).Select(e => e.SourceCard).Distinct(comparer);
                if (sourceCards.Count() > 0)
                {
                    var sourceDescriptions = new List<string>();
                    foreach (Card source in sourceCards)
                    {
                        int heroTargets = damageEntries.Where(e => e.SourceCard != null && e.SourceCard == source && e.TargetCard.IsHero).Select(e => e.TargetCard).Distinct(comparer).Count();
                        int villainTargets = damageEntries.Where(e => e.SourceCard != null && e.SourceCard == source && e.TargetCard.IsVillain).Select(e => e.TargetCard).Distinct(comparer).Count();
                        sourceDescriptions.Add(source.Title + " has dealt damage to " + heroTargets.ToString_NumberOrNo() + " hero " + heroTargets.ToString_TargetOrTargets() + " and " + villainTargets.ToString_NumberOrNo() + " villain " + villainTargets.ToString_TargetOrTargets());
                    }
                    resultString = sourceDescriptions.ToCommaList() + " this turn.";
                }
                else
                {
                    resultString = "No targets have dealt damage to any hero or villain targets this turn since this card entered play.";
                }
                return resultString;
            };
            // The progress text appears only while GetCardThisCardIsBelow() returns null.
            SpecialStringMaker.ShowSpecialString(specialString).Condition = () => GetCardThisCardIsBelow() == null;
        }

        protected override void AddTitleGrantedTriggers()
        {
            // The match uses IsSameCard against the card this card sits below.
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(GetCardThisCardIsBelow()), 1);
        }
    }
}
