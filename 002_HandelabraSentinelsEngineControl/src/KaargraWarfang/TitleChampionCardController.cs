/*
 * Title granted to a target once it has destroyed at least three targets this turn, counted only
 * since this title entered the title play area. After that, damage its holder deals becomes
 * irreducible. While the title is still waiting, a special string lists how many targets each
 * in-play target has destroyed.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections.Generic;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class TitleChampionCardController : TitleCardController<DestroyCardAction>
    {
        public TitleChampionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // This passes when the destroying card has a responsible target and the journal holds
            // three or more qualifying destructions credited to that same target, for example
            // three kills this turn since the title arrived.
            base.GameActionCriteria = (DestroyCardAction d) =>
            {
                return d.CardSource != null
                && d.CardToDestroy.Card.IsTarget
                && d.CardSource.Card.ResponsibleTarget != null
                && this.GetTargetsDestroyedThisTurn().Where(e => e.CardSource != null && TargetEqualityComparer.AreCardsTheSameTarget(e.CardSource.ResponsibleTarget, d.CardSource.Card.ResponsibleTarget)).Count() >= 3;
            };
            // The only candidate is the responsible target, so GrantTitle never prompts. DoNothing
            // supplies the empty coroutine the delegate must return.
            base.TitleGrantedToWhom = delegate (DestroyCardAction action, List<Card> list)
            {
                list.Add(action.CardSource.Card.ResponsibleTarget);
                return this.DoNothing();
            };
            Func<string> specialString = delegate ()
            {
                string resultString = "";
                IEnumerable<DestroyCardJournalEntry> destroyCardEntriesThisTurn = this.GetTargetsDestroyedThisTurn();
                IEnumerable<Card> responsibleTargets = (from e in destroyCardEntriesThisTurn
                                                where e.CardSource != null && e.CardSource.ResponsibleTarget != null && e.CardSource.ResponsibleTarget.IsInPlayAndHasGameText
                                                select e.CardSource.ResponsibleTarget).Distinct<Card>();
                if (responsibleTargets.Count<Card>() > 0)
                {
                    List<string> targetDescriptions = new List<string>();
                    foreach (Card target in responsibleTargets)
                    {
                        int destroyedCount = destroyCardEntriesThisTurn.Where(e => e.CardSource != null && e.CardSource.ResponsibleTarget == target).Count<DestroyCardJournalEntry>();
                        targetDescriptions.Add(string.Concat(new object[]
                        {
                        target.Title,
                        " has destroyed ",
                        destroyedCount,
                        " ",
                        destroyedCount.ToString_TargetOrTargets()
                        }));
                    }
                    // For example, one target yields "X has destroyed 2 targets this turn.", and
                    // several targets are joined into one comma list.
                    resultString = targetDescriptions.ToCommaList(true, false, null, null) + " this turn.";
                }
                else
                {
                    resultString = "No targets have destroyed any other targets yet this turn since this card entered play.";
                }
                return resultString;
            };
            // The condition hides the string once the title sits below a card.
            SpecialStringMaker.ShowSpecialString(specialString, null, null).Condition = (() => this.GetCardThisCardIsBelow() == null);
        }

        private IEnumerable<DestroyCardJournalEntry> GetTargetsDestroyedThisTurn()
        {
            return this.Journal.DestroyCardEntriesThisTurn()
                .Where(e => e.WasTargetWhenDestroyed)
                .Where(this.Journal.SinceCardWasMoved<DestroyCardJournalEntry>(this.Card, (MoveCardJournalEntry e) => e.ToLocation == this.TitleDeckPlayArea));
        }

        protected override void AddTitleGrantedTriggers()
        {
            // GetCardThisCardIsBelow is read when damage is dealt, so the effect follows whichever
            // card holds the title.
            this.AddMakeDamageIrreducibleTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.GetCardThisCardIsBelow()));
        }
    }
}
