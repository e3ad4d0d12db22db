/*
 * Lowers pending damage by a fixed amount and keeps the trigger that caused the reduction. The
 * base adjust-amount action receives the amount negated. Irreducible damage is skipped; otherwise
 * the action registers itself as a damage modifier, and the journal records the reduction only
 * when the damage source is a card. In the pretend run, irreducible damage marks the action
 * unsuccessful but does not register a skipped modifier. ModifyDamage performs the subtraction.
 */
using System;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class ReduceDamageAction : Controller.AdjustDamageAmountAction
    {
        public ReduceDamageAction(GameController gameController, DealDamageAction dealDamageAction, int amountToReduce, ITrigger trigger)
            : base(gameController, dealDamageAction, -amountToReduce)
        {
            AmountToReduce = amountToReduce;
            TriggerSource = trigger;
        }

        public ReduceDamageAction(CardSource cardSource, DealDamageAction dealDamageAction, int amountToReduce, ITrigger trigger)
            : this(cardSource.GameController, dealDamageAction, amountToReduce, trigger)
        {
            this.CardSource = cardSource;
        }

        public int AmountToReduce { get; private set; }

        /// <summary>
        /// A reduction of zero changes nothing, so it is reported as redundant.
        /// </summary>
        public override bool IsRedundant { get { return AmountToReduce == 0; } }

        public ITrigger TriggerSource { get; private set; }

        #region Required GameAction methods

        public override string ToString()
        {
            return String.Format("[ReduceDamageAction: DealDamageAction={0}, AmountToReduce={1}, TriggerSource={2}]", DealDamageAction, AmountToReduce, TriggerSource);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            if (!DealDamageAction.IsIrreducible)
            {
                DealDamageAction.AddDamageModifier(this);
                Log.Debug(LogName.Actions, string.Format("{0} reduces the damage dealt to {1} by {2} by {3}.", SourceString, DealDamageAction.Target.Title, DealDamageAction.DamageSource.TitleOrName, AmountToReduce));
                if (DealDamageAction.DamageSource.IsCard)
                {
                    // Reads CardSource.Card, so this path needs a CardSource whenever the damage
                    // source is a card.
                    GameController.Game.Journal.RecordReduceDamage(DealDamageAction.DamageSource.Card, DealDamageAction.Target, AmountToReduce, CardSource.Card);
                }
            }
            else
            {
                Log.Debug(LogName.Actions, string.Format("{0} cannot reduce the damage, because it is irreducible.", SourceString));
                DealDamageAction.AddSkippedDamageModifier(this);
                IsSuccessful = false;
            }
            yield return null;
        }

        protected override IEnumerator DoPretendAction()
        {
            if (!DealDamageAction.IsIrreducible)
            {
                DealDamageAction.AddDamageModifier(this);
                Log.Debug(LogName.PretendActions, string.Format("PRETEND: {0} reduces the damage dealt to {1} by {2} by {3}.", SourceString, DealDamageAction.Target.Title, DealDamageAction.DamageSource.TitleOrName, AmountToReduce));
            }
            else
            {
                Log.Debug(LogName.PretendActions, string.Format("PRETEND: {0} cannot reduce the damage, because it is irreducible.", SourceString));
                IsSuccessful = false;
            }
            yield return null;
        }

        #endregion Required GameAction methods

        public override void ModifyDamage()
        {
            // No floor is applied: 4 damage reduced by 1 becomes 3, and 1 reduced by 3 becomes -2.
            // DamagePreviewResult shows such negatives as 0.
            DealDamageAction.Amount -= AmountToReduce;
        }
    }
}
