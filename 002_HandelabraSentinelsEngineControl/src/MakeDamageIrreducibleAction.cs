/*
 * Marks a pending DealDamageAction as irreducible. On success, or in pretend mode, it registers
 * through AddDamageModifier, whose call to ModifyDamage sets the flag and records this action
 * among the damage's modifiers.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
	public class MakeDamageIrreducibleAction : ModifyDealDamageAction
	{
		public MakeDamageIrreducibleAction(GameController gameController, DealDamageAction dealDamage)
			: base(gameController, dealDamage)
		{
			
		}

		public MakeDamageIrreducibleAction(CardSource cardSource, DealDamageAction dealDamage)
			: this(cardSource.GameController, dealDamage)
		{
			this.CardSource = cardSource;
		}

		/// <summary>
		/// Damage that is already irreducible gains nothing from another copy of this modifier.
		/// </summary>
		public override bool IsRedundant
		{
			get
			{
				return DealDamageAction.IsIrreducible;
			}
		}

		public override string ToString()
		{
			return "[MakeDamageIrreducible: DealDamageAction=" + this.DealDamageAction + "]";
		}

		protected override IEnumerator DoActionOnSuccess()
		{
			this.DealDamageAction.AddDamageModifier(this);
			Log.Debug(LogName.DamageLog, this.SourceString + " makes the damage irreducible.");
			yield return null;
		}

		protected override IEnumerator DoPretendAction()
		{
			this.DealDamageAction.AddDamageModifier(this);
			Log.Debug(LogName.Debug, "PRETEND: " + this.SourceString + " makes the damage irreducible.");
			yield return null;
		}

		public override void ModifyDamage()
		{
			this.DealDamageAction.IsIrreducible = true;
		}

		/// <summary>
		/// With a card source, this tests the source's card against the first check and the
		/// damage's source card against the second. Without a card source, the answer is false.
		/// </summary>
		public override bool? DoesFirstCardAffectSecondCard(Func<Card, bool> first, Func<Card, bool> second)
		{
			if (this.CardSource != null)
			{
				return first(this.CardSource.Card) && second(this.DealDamageAction.DamageSource.Card);
			}
			return false;
		}
	}
}
