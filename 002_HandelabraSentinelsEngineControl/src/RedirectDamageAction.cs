/*
 * Redirects pending damage to a new target. The original target is captured at construction. On a
 * real run, the action checks IsRedirectable. If the damage is redirectable, it logs, records the
 * redirect in the journal and registers itself as a damage modifier. If not, it registers itself
 * as a skipped modifier and marks itself unsuccessful. The pretend run does the same without the
 * journal entry and without changing IsSuccessful. The target itself changes only when
 * ModifyDamage runs.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class RedirectDamageAction : ModifyDealDamageAction
    {
        public RedirectDamageAction(GameController gameController, DealDamageAction dealDamageAction, Card newTarget)
            : base(gameController, dealDamageAction)
        {
            NewTarget = newTarget;
            // Captured now because ModifyDamage later overwrites Target, which would otherwise
            // lose the original target.
            OldTarget = dealDamageAction.Target;
        }

        public RedirectDamageAction(CardSource cardSource, DealDamageAction dealDamageAction, Card newTarget)
            : this(cardSource.GameController, dealDamageAction, newTarget)
        {
            this.CardSource = cardSource;
        }

        public Card NewTarget { get; private set; }

        public Card OldTarget { get; private set; }

        #region Required GameAction methods

        public override string ToString()
        {
            return String.Format("[RedirectDamageAction: DealDamageAction={0}, NewTarget={1}, OldTarget={2}]", DealDamageAction, NewTarget, OldTarget);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            if (DealDamageAction.IsRedirectable)
            {
                Log.Debug(LogName.Actions, string.Format("{0} redirects the damage dealt from {1} to {2}.", SourceString, DealDamageAction.Target.Title, NewTarget.Title));
                // Reads CardSource.Card, so this path needs a CardSource, which among these
                // constructors only the card-source one sets.
                GameController.Game.Journal.RecordRedirectDamage(DealDamageAction.Target, NewTarget, DealDamageAction.Amount, CardSource.Card);
                // Registering does not move the damage; the target changes only in ModifyDamage.
                DealDamageAction.AddDamageModifier(this);
            }
            else
            {
                Log.Debug(LogName.Actions, string.Format("{0} cannot redirect the damage because it is not redirectable.", SourceString));
                DealDamageAction.AddSkippedDamageModifier(this);
                IsSuccessful = false;
            }
            yield return null;
        }

        protected override IEnumerator DoPretendAction()
        {
            if (DealDamageAction.IsRedirectable)
            {
                Log.Debug(LogName.PretendActions, string.Format("PRETEND: {0} redirects the damage dealt from {1} to {2}.", SourceString, DealDamageAction.Target.Title, NewTarget.Title));
                DealDamageAction.AddDamageModifier(this);
            }
            else
            {
                Log.Debug(LogName.Actions, string.Format("{0} cannot redirect the damage because it is not redirectable.", SourceString));
                // Unlike the real run, the pretend run leaves IsSuccessful as it was.
                DealDamageAction.AddSkippedDamageModifier(this);
            }
            yield return null;
        }

        #endregion Required GameAction methods

        public override void ModifyDamage()
        {
            DealDamageAction.Target = NewTarget;
        }
    }
}
