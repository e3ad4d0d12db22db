/*
 * Modifies a pending DealDamageAction so that its damage cannot be redirected. Both the success
 * path and the pretend path register this object as a damage modifier on that action. The flag
 * itself is cleared in ModifyDamage. IsRedundant reports when the damage is already not
 * redirectable.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class MakeDamageNotRedirectableAction : ModifyDealDamageAction
    {
        public MakeDamageNotRedirectableAction(GameController gameController, DealDamageAction dealDamage) : base(gameController, dealDamage) { }

        public MakeDamageNotRedirectableAction(CardSource cardSource, DealDamageAction dealDamage)
            : this(cardSource.GameController, dealDamage)
        {
            this.CardSource = cardSource;
        }

        public override bool IsRedundant
        {
            get
            {
                // True when IsRedirectable is already false, because applying this modifier would
                // then change nothing.
                return !DealDamageAction.IsRedirectable;
            }
        }

        public override string ToString()
        {
            return string.Format("[MakeDamageNotRedirectableAction: DealDamageAction={0}]", DealDamageAction);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Registers the modifier rather than clearing IsRedirectable directly; the change
            // happens only when ModifyDamage is called.
            DealDamageAction.AddDamageModifier(this);
            Log.Debug(LogName.Game, string.Format("{0} makes the damage not redirectable.", SourceString));
            yield return null;
            yield break;
        }

        protected override IEnumerator DoPretendAction()
        {
            DealDamageAction.AddDamageModifier(this);
            Log.Debug(LogName.Simulation, string.Format("PRETEND: {0} makes the damage not redirectable.", SourceString));
            yield return null;
        }

        public override void ModifyDamage()
        {
            DealDamageAction.IsRedirectable = false;
        }

        public override bool? DoesFirstCardAffectSecondCard(Func<Card, bool> first, Func<Card, bool> second)
        {
            // Returns true only if there is a card source, the damage source is a card, first
            // accepts the source card and second accepts the damage source card. Every other case
            // returns false, never null.
            if (CardSource != null && DealDamageAction.DamageSource.IsCard)
            {
                return new bool?(first.Invoke(CardSource.Card) && second.Invoke(DealDamageAction.DamageSource.Card));
            }
            return new bool?(false);
        }
    }
}
