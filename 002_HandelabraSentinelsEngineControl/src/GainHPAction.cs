/*
 * Restores HP to a card, with the amount either fixed at construction or computed by a callback
 * each time Amount is read. AmountToActuallyGain clamps the gain to the card's missing HP. Both
 * EstimateAmountActuallyGained and DoActionOnSuccess store the outcome in AmountActuallyGained;
 * the latter also applies it through Card.GainHP and logs it. Cards without HitPoints are treated
 * as non-targets and gain nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class GainHPAction : GameAction
    {
        /// <summary>
        /// Used only when DynamicAmount is null; if this has no value either, Amount reads as 0 and
        /// assignments are ignored.
        /// </summary>
        private int? _fixedAmount;
        /// <summary>
        /// Running total of adjustments made through the Amount setter while a dynamic amount is in
        /// use.
        /// </summary>
        private int _dynamicAmountModifiers;
        private Func<int> DynamicAmount { get; set; }
        public int Amount
        {
            get
            {
                if (DynamicAmount != null)
                {
                    return DynamicAmount() + _dynamicAmountModifiers;
                }
                else if (_fixedAmount.HasValue)
                {
                    return _fixedAmount.Value;
                }
                return 0;
            }
            set
            {
                if (DynamicAmount != null)
                {
                    // The callback itself is not changed, so the setter stores the difference. If
                    // DynamicAmount returns 3 and Amount is set to 5, the modifier becomes 2, and
                    // a later callback value of 4 then reads as 6.
                    _dynamicAmountModifiers += value - Amount;
                }
                else if (_fixedAmount.HasValue)
                {
                    _fixedAmount = value;
                }
            }
        }
        public int AmountActuallyGained { get; private set; }

        public Card HpGainer { get; set; }

        public GainHPAction(GameController gameController, Card hpGainer, int? amount, Func<int> dynamicAmount)
            : base(gameController)
        {
            HpGainer = hpGainer;
            _fixedAmount = amount;
            DynamicAmount = dynamicAmount;
        }

        public GainHPAction(CardSource cardSource, Card hpGainer, int? amount, Func<int> dynamicAmount)
            : this(cardSource.GameController, hpGainer, amount, dynamicAmount)
        {
            CardSource = cardSource;
        }

        public override string ToString()
        {
            return string.Format("[GainHPAction: Source={0}, HpGainer={1}, Amount={2}, AmountActuallyGained={3}]", SourceString, HpGainer.Identifier, Amount, AmountActuallyGained);
        }

        /// <summary>
        /// Clamps to missing HP, so a card at 8 of 10 HP asked to gain 5 gets 2. Callers check
        /// HitPoints first because both HP values are read with .Value. The identifier branch skips
        /// the clamp for that one non-promo card in challenge games.
        /// </summary>
        private int AmountToActuallyGain()
        {
            int result;
            if (HpGainer.Identifier == "SpiteCharacter" && !HpGainer.IsPromoCard && GameController.Game.IsChallenge)
            {
                // Fire Spite exception
                result = Amount;
            }
            else
            {
                result = Math.Min(Amount, HpGainer.MaximumHitPoints.Value - HpGainer.HitPoints.Value);
            }
            return result;
        }

        /// <summary>
        /// Same calculation as the real gain but without touching HP. When the clamp gives 0 or
        /// less, AmountActuallyGained keeps the full Amount. Returns itself so the call can be
        /// chained.
        /// </summary>
        public GainHPAction EstimateAmountActuallyGained()
        {
            AmountActuallyGained = Amount;
            if (HpGainer.HitPoints != null && Amount > 0)
            {
                int actuallyGain = AmountToActuallyGain();
                if (actuallyGain > 0)
                {
                    AmountActuallyGained = actuallyGain;
                }
            }
            return this;
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Default result, left as-is for non-targets and for non-positive amounts, which are
            // only logged.
            AmountActuallyGained = Amount;
            if (HpGainer.HitPoints != null)
            {
                if (Amount <= 0)
                {
                    Log.Debug(LogName.Custom5, string.Format("{0} regained no HP from {1}.", HpGainer.Title, SourceString));
                }
                else
                {
                    int actuallyGain = AmountToActuallyGain();

                    if (actuallyGain > 0)
                    {
                        AmountActuallyGained = actuallyGain;
                        Card requestingCard = CardSource == null ? null : CardSource.Card;
                        HpGainer.GainHP(requestingCard, actuallyGain);
                        // Compared after the gain, so the note is added only when this gain
                        // brought the card to its maximum.
                        string maxMessage = (HpGainer.HitPoints == HpGainer.MaximumHitPoints ? ", up to their maximum HP." : ".");

                        Log.Debug(LogName.Custom5, string.Format("{0} caused {1} to regain {2} HP" + maxMessage + " HP is now {3}.", SourceString, HpGainer.Title, actuallyGain, HpGainer.HitPoints));
                    }
                    else
                    {
                        AmountActuallyGained = 0;
                        Log.Debug(LogName.Custom5, string.Format("{0} tried to increase {1}'s HP, but they are already at their maximum HP.", SourceString, HpGainer.Title));
                    }

                }
            }
            else
            {
                Log.Debug(HpGainer.Title + " is not a target, and cannot regain HP.");
            }
            yield return null;
        }

        /// <summary>
        /// Pretend path only logs the requested Amount; HP and AmountActuallyGained are untouched.
        /// </summary>
        protected override IEnumerator DoPretendAction()
        {
            Log.Debug(LogName.Custom4, string.Format("PRETEND: {0} causes {1} to regain {2} HP.", SourceString, HpGainer.Title, Amount));
            yield return null;
        }

        /// <summary>
        /// Without a card source the answer is false; otherwise the first predicate tests the
        /// source card and the second the card regaining HP.
        /// </summary>
        public override bool? DoesFirstCardAffectSecondCard(Func<Card, bool> first, Func<Card, bool> second)
        {
            bool result = false;

            if (CardSource != null)
            {
                result = first(CardSource.Card) && second(HpGainer);
            }

            return result;
        }
    }
}
