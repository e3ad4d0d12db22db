/*
 * Changes the damage type of a pending DealDamageAction. When this action succeeds or runs as a
 * pretend action, it hands itself to the damage through AddDamageModifier. That call runs
 * ModifyDamage at once to overwrite the type, then records this action among the damage's
 * modifiers.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
	public class ChangeDamageTypeAction : ModifyDealDamageAction
	{
		public DamageType DamageType { get; private set; }

		public ChangeDamageTypeAction(GameController gameController, DealDamageAction dealDamage, DamageType type)
			: base(gameController, dealDamage)
		{
			this.DamageType = type;
		}

		public ChangeDamageTypeAction(CardSource cardSource, DealDamageAction dealDamage, DamageType type)
			: this(cardSource.GameController, dealDamage, type)
		{
			this.CardSource = cardSource;
		}

		/// <summary>
		/// Redundant only when the requested type matches both the declared and the current type.
		/// For example, fire damage still of type fire gains nothing from a change to fire. If an
		/// earlier modifier already turned it to cold, a change back to fire is not redundant.
		/// </summary>
		public override bool IsRedundant
		{
			get
			{
				if (this.DamageType == this.DealDamageAction.OriginalDamageType && this.DamageType == this.DealDamageAction.DamageType)
				{
					return true;
				}
				return false;
			}
		}

		public override string ToString()
		{
			return "[ChangeDamageType: DealDamageAction=" + this.DealDamageAction + ", DamageType=" + this.DamageType + "]";
		}

		protected override IEnumerator DoActionOnSuccess()
		{
			this.DealDamageAction.AddDamageModifier(this);
			Log.Debug(LogName.DamageLog, this.SourceString + " changes the damage type to " + this.DamageType + ".");
			yield return null;
		}

		protected override IEnumerator DoPretendAction()
		{
			this.DealDamageAction.AddDamageModifier(this);
			Log.Debug(LogName.Debug, "PRETEND: " + this.SourceString + " changes the damage type to " + this.DamageType + ".");
			yield return null;
		}

		public override void ModifyDamage()
		{
			this.DealDamageAction.DamageType = this.DamageType;
		}

		/// <summary>
		/// Only answers true when this change came from a card and the damage is dealt by a card.
		/// The first test is applied to the card behind this change, and the second to the card
		/// dealing the damage.
		/// </summary>
		public override bool? DoesFirstCardAffectSecondCard(Func<Card, bool> first, Func<Card, bool> second)
		{
			bool affects = false;
			if (this.CardSource != null && this.DealDamageAction.DamageSource.IsCard)
			{
				affects = (first(this.CardSource.Card) && second(this.DealDamageAction.DamageSource.Card));
			}
			return affects;
		}
	}
}
