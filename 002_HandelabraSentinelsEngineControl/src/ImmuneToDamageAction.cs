/*
 * Makes a pending DealDamageAction deal no damage. On success, or in pretend mode, it registers
 * itself through AddDamageModifier, and ModifyDamage then zeroes the amount and clears
 * CanDealDamage. The real path also records the immunity in the journal when the damage comes from
 * a card.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
	public class ImmuneToDamageAction : ModifyDealDamageAction
	{
		public ImmuneToDamageAction(GameController gameController, DealDamageAction dealDamageAction)
			: base(gameController, dealDamageAction)
		{
		}

		public ImmuneToDamageAction(CardSource cardSource, DealDamageAction dealDamageAction)
			: this(cardSource.GameController, dealDamageAction)
		{
			this.CardSource = cardSource;
		}

		public override string ToString()
		{
			return "[ImmuneToDamageAction: DealDamageAction=" + this.DealDamageAction + "]";
		}

		protected override IEnumerator DoActionOnSuccess()
		{
			if (DealDamageAction.DamageSource.IsCard)
			{
				// The journal receives the amount as it stood before this modifier zeroed it,
				// because AddDamageModifier runs afterwards.
				this.GameController.Game.Journal.RecordImmuneToDamage(DealDamageAction.DamageSource.Card, DealDamageAction.Target, DealDamageAction.Amount, CardSource.Card);
			}
			DealDamageAction.AddDamageModifier(this);
			Log.Debug(LogName.DamageLog, SourceString + " made " + DealDamageAction.Target.Title + " immune to damage.");
			yield return null;
		}

		protected override IEnumerator DoPretendAction()
		{
			this.DealDamageAction.AddDamageModifier(this);
			Log.Debug(LogName.Debug, "PRETEND: " + SourceString + " made " + DealDamageAction.Target.Title + " immune to damage.");
			yield return null;
		}

		/// <summary>
		/// In dynamic mode, setting Amount to 0 is stored as a negative adjustment, so later
		/// changes in the function's result can move the amount away from 0 again.
		/// </summary>
		public override void ModifyDamage()
		{
			this.DealDamageAction.Amount = 0;
			this.DealDamageAction.CanDealDamage = false;
		}
	}
}
