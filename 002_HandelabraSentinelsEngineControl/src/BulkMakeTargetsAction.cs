/*
 * Turns a set of cards into targets, or raises their maximum HP, in one action, taking each card's
 * value from a supplied function. All changes happen before a single yield. The card sequence is
 * kept as passed rather than copied to a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller
{
    public class BulkMakeTargetsAction : GameAction
    {
        public BulkMakeTargetsAction(GameController gameController, IEnumerable<Card> cards, Func<Card, int> maxHP)
            : base(gameController)
        {
            CardsToMakeTargets = cards;
            MaximumHitPoints = maxHP;
        }

        public BulkMakeTargetsAction(CardSource cardSource, IEnumerable<Card> cards, Func<Card, int> maxHP)
            : this(cardSource.GameController, cards, maxHP)
        {
            CardSource = cardSource;
        }

        public IEnumerable<Card> CardsToMakeTargets { get; private set; }
        public Func<Card, int> MaximumHitPoints { get; private set; }

        public override string ToString()
        {
            return String.Format("[BulkMakeTargetAction: Source={0}, CardsToMakeTargets={1} MaximumHitPoints={2}]", SourceString, CardsToMakeTargets.Select(c => c.Title).ToCommaList(), MaximumHitPoints);
        }
        protected override IEnumerator DoActionOnSuccess()
        {
            foreach (Card card in CardsToMakeTargets)
            {
                // The function is called for every card, including targets whose maximum is then
                // left unchanged.
                int max = MaximumHitPoints(card);
                if (card.IsTarget)
                {
                    // Existing targets are only ever raised. With a current maximum of 5, a value
                    // of 3 leaves it at 5, while 8 sets it to 8.
                    if (max > card.MaximumHitPoints.Value)
                    {
                        card.SetMaximumHP(max, false);
                        Log.Debug("Increased " + card.Title + "'s max HP to " + max + ".");
                    }
                }
                else
                {
                    // Non-targets get the value with the flag set to true, and the log then reads
                    // the card's resulting current HP.
                    card.SetMaximumHP(max, true);
                    Log.Debug("Made " + card.Title + " a target with " + max + " max HP and " + card.HitPoints.Value + " current HP.");
                }
            }
            yield return null;
        }
    }
}
