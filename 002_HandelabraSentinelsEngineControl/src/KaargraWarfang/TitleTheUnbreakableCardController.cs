/*
 * Damage dealt to each target this turn is summed, counting only damage since this card last moved
 * into the title deck play area. Once a target's total reaches 6, the title goes to that target,
 * and HP restore triggers are added for the card this one sits below. A special string lists the
 * running totals per target while this card is not below another card.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class TitleTheUnbreakableCardController : TitleCardController<DealDamageAction>
    {
        public TitleTheUnbreakableCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            TargetEqualityComparer comparer = new TargetEqualityComparer();
            // Journal entries are matched by target equality, not by reference. Example: 4 damage
            // and then 3 damage to the same target after this card arrived sums to 7, which is at
            // least 6, so the criteria are met. Damage from earlier turns, or from before the
            // move, is ignored.
            GameActionCriteria = dd => dd.Target.IsTarget && 
                                       Journal.DealDamageEntriesThisTurn().Where(e => TargetEqualityComparer.AreCardsTheSameTarget(e.TargetCard, dd.Target))
                                                                          .Where(Journal.SinceCardWasMoved<DealDamageJournalEntry>(Card, e => e.ToLocation == TitleDeckPlayArea))
                                                                          .Sum(e => e.Amount) >= UNTIL_THIS_CARD_REACHES;
            // The title goes to the damaged target itself.
            TitleGrantedToWhom = (DealDamageAction action, List<Card> list) => { list.Add(action.Target); return DoNothing(); };
            this.SpecialStringMaker.ShowSpecialString(() =>
            {
                IEnumerable<DealDamageJournalEntry> entries = Journal.DealDamageEntriesThisTurn().Where(Journal.SinceCardWasMoved<DealDamageJournalEntry>(Card, e => e.ToLocation == TitleDeckPlayArea));
                // The comparer folds several entries for the same target into one line. Each line
                // then sums that target's own damage.
                IEnumerable<Card> cards = entries.Select(e => e.TargetCard).Distinct(comparer);
                if (cards.Count() > 0)
                {
                    string baseString = "";
                    List<string> damages = new List<string>();
                    foreach (Card target in cards)
                    {
                        int damageDealt = entries.Where(e => TargetEqualityComparer.AreCardsTheSameTarget(e.TargetCard, target)).Sum(e => e.Amount);
                        damages.Add(target.Title + ": " + damageDealt + " damage");
                    }
                    baseString += damages.ToCommaList();
                    baseString += ".";
                    return baseString;
                }
                return "No targets have been dealt any damage yet this turn since this card entered play.";
            }).Condition = () => GetCardThisCardIsBelow() == null;
        }

        protected override void AddTitleGrantedTriggers()
        {
            // The trigger watches the card this one is below, looked up when it fires. It passes
            // the same constant 6 as the restore value.
            this.AddWhenHPDropsToZeroOrBelowRestoreHPTriggers(() => GetCardThisCardIsBelow(), () => UNTIL_THIS_CARD_REACHES, false);
        }

        /// <summary>
        /// A single constant serves as both the damage threshold and the restore value.
        /// </summary>
        private const int UNTIL_THIS_CARD_REACHES = 6;
    }
}
