/*
 * Raises the amount of a pending DealDamageAction by a fixed number, either from a card effect or
 * as a nemesis bonus. If the damage is marked unincreasable, the action does not apply and marks
 * itself unsuccessful. Otherwise it registers through AddDamageModifier, logs, and records the
 * increase in the journal for card sources. ModifyDamage adds with overflow checking and clamps to
 * the largest int.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
	public class IncreaseDamageAction : AdjustDamageAmountAction
	{
		public int AmountToIncrease { get; private set; }

		public bool IsNemesisEffect { get; private set; }

		public IncreaseDamageAction(GameController gameController, DealDamageAction dealDamageAction, int amountToIncrease, bool isNemesisEffect)
		: base(gameController, dealDamageAction, amountToIncrease)
		{
			AmountToIncrease = amountToIncrease;
			IsNemesisEffect = isNemesisEffect;
		}

		public IncreaseDamageAction(CardSource cardSource, DealDamageAction dealDamageAction, int amountToIncrease, bool isNemesisEffect)
			: this(cardSource.GameController, dealDamageAction, amountToIncrease, isNemesisEffect)
		{
			this.CardSource = cardSource;
		}

		/// <summary>
		/// An increase of 0 changes nothing; negative amounts are not treated as redundant.
		/// </summary>
		public override bool IsRedundant
		{
			get
			{
				return AmountToIncrease == 0;
			}
		}

		public override string ToString()
		{
			return "[IncreaseDamageAction: DealDamageAction=" + this.DealDamageAction + ", AmountToIncrease=" + this.AmountToIncrease + ", Source=" + this.SourceString + "]";
		}

		/// <summary>
		/// A nemesis bonus never counts as an innate power; all other cases are left to the base
		/// class.
		/// </summary>
		protected override bool IsInnatePower(Card card)
		{
			if (IsNemesisEffect)
			{
				return false;
			}
			return base.IsInnatePower(card);
		}

		protected override IEnumerator DoActionOnSuccess()
		{
			// Checked before registering, so unincreasable damage gets no modifier entry at all.
			if (!this.DealDamageAction.IsUnincreasable)
			{
				this.DealDamageAction.AddDamageModifier(this);
				string damageSourceTitle = "UNKNOWN";
				if (this.DealDamageAction.DamageSource != null)
				{
					damageSourceTitle = this.DealDamageAction.DamageSource.TitleOrName;
				}
				string targetTitle = "UNKNOWN";
				if (this.DealDamageAction.Target != null)
				{
					targetTitle = this.DealDamageAction.Target.Title;
				}
				if (IsNemesisEffect)
				{
					Log.Debug(LogName.DamageLog, targetTitle + " is a nemesis of " + damageSourceTitle + ". Damage dealt increased by " + this.AmountToIncrease + ".");
				}
				else
				{
					Log.Debug(LogName.DamageLog, this.SourceString + " increases the damage dealt by " + damageSourceTitle + " by " + this.AmountToIncrease + ".");
				}
				// Only card sources are journaled, and the increase is credited to this action's
				// own card.
				if (this.DealDamageAction.DamageSource.IsCard)
				{
					GameController.Game.Journal.RecordIncreaseDamage(this.DealDamageAction.DamageSource.Card, this.DealDamageAction.Target, this.AmountToIncrease, CardSource.Card);
				}
			}
			else
			{
				// Marking the action unsuccessful lets callers tell that the increase did not
				// apply.
				this.IsSuccessful = false;
			}
			yield return null;
		}

		protected override IEnumerator DoPretendAction()
		{
			if (!this.DealDamageAction.IsUnincreasable)
			{
				this.DealDamageAction.AddDamageModifier(this);
				string damageSourceTitle = "UNKNOWN";
				if (this.DealDamageAction.DamageSource != null)
				{
					damageSourceTitle = this.DealDamageAction.DamageSource.TitleOrName;
				}
				Log.Debug(LogName.Debug, "PRETEND: " + this.SourceString + " increases the damage dealt by " + damageSourceTitle + " by " + this.AmountToIncrease + ".");
			}
			else
			{
				this.IsSuccessful = false;
			}
			yield return null;
		}

		/// <summary>
		/// True only when this increase came from a card and the damage comes from a card. The
		/// first test checks the card behind the increase, the second the card dealing the damage.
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

		public override void ModifyDamage()
		{
			try
            {
				// Example: Amount 5 with an increase of 2 becomes 7. If Amount is already
				// Int32.MaxValue, adding 1 throws inside checked, and the catch sets
				// Int32.MaxValue instead of wrapping to a negative value.
				DealDamageAction.Amount = checked(DealDamageAction.Amount + AmountToIncrease);
			}
			catch (OverflowException ex)
            {
				Log.Warning($"ModifyDamage overflowed: {ex.Message}");
				DealDamageAction.Amount = Int32.MaxValue;
			}
		}
	}
}
