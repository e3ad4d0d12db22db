/*
 * Marks a pending damage deal so increases can't apply. Both the real run and the pretend run
 * register this action as a modifier on the damage action. The flag itself is set only in
 * ModifyDamage, not by registering.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using System;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class MakeDamageUnincreasableAction : ModifyDealDamageAction
    {
        public MakeDamageUnincreasableAction(GameController gameController, DealDamageAction dealDamage) : base(gameController, dealDamage)
        {
        }

        public MakeDamageUnincreasableAction(CardSource cardSource, DealDamageAction dealDamage)
            : this(cardSource.GameController, dealDamage)
        {
            this.CardSource = cardSource;
        }

        /// <summary>
        /// True once the deal is already unincreasable.
        /// </summary>
        public override bool IsRedundant
        {
            get
            {
                return DealDamageAction.IsUnincreasable;
            }
        }

        public override string ToString()
        {
            return string.Format("[MakeDamageUnincreasable: DealDamageAction={0}]", DealDamageAction);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            DealDamageAction.AddDamageModifier(this);
            Log.Debug(LogName.GameController, string.Format("{0} makes the damage unincreasable.", SourceString));
            yield return null;
        }

        /// <summary>
        /// Mirrors the real path but logs to the AI debug channel, so both runs register the same
        /// modifier.
        /// </summary>
        protected override IEnumerator DoPretendAction()
        {
            DealDamageAction.AddDamageModifier(this);
            Log.Debug(LogName.AIDebug,string.Format("PRETEND: {0} makes the damage unincreasable.", SourceString));
            yield return null;
        }

        public override void ModifyDamage()
        {
            DealDamageAction.IsUnincreasable = true;
        }

        /// <summary>
        /// True only when a card source exists, first matches its card and second matches the
        /// damage source's card; without a card source it returns false, never null.
        /// </summary>
        public override bool? DoesFirstCardAffectSecondCard(Func<Card, bool> first, Func<Card, bool> second)
        {
            // If the CardSource is null, return false.
            if (CardSource != null)
            {
                return first(CardSource.Card) && second(DealDamageAction.DamageSource.Card);
            }
            return false;
        }
    }
}
