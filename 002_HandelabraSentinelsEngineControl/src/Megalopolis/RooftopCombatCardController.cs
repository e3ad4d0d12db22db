using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Megalopolis
{
	/// <summary>
	/// Raises all damage, stops the environment from playing cards, and leaves once heroes deal
	/// enough damage in a round.
	/// </summary>
	public class RooftopCombatCardController : CardController
	{
		public RooftopCombatCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Show the number of damage dealt.
			base.SpecialStringMaker.ShowDamageDealt(new LinqCardCriteria((Card c) => c.IsHero && c.IsTarget, "hero targets", false, false, null, null), new LinqCardCriteria((Card c) => !c.IsHero && c.IsCharacter, "non-hero character", true, false, null, null), null, true, () => true, null, true, false, this.Card, false, null);
		}

		public override void AddTriggers()
		{
			// Increase all damage by 1.
			Func<DealDamageAction, bool> criteria = (DealDamageAction dealDamage) => true;
			// This increase also counts toward the 10-damage check, since the journal records the
			// increased amounts.
			AddIncreaseDamageTrigger(criteria, 1);

			// The environment cannot play environment cards.
			CannotPlayCards((TurnTakerController ttc) => ttc == this.TurnTakerController, (Card c) => c.IsEnvironment);

			// When a hero target deals a non-hero character 10 or more total damage in 1 round, destroy this card.
			// Since this card was looking at the damage themselves we need to check for all their damage
			AddTrigger(
				(DealDamageAction dealDamage) => dealDamage.DamageSource.IsHero && dealDamage.DamageSource.IsTarget && !dealDamage.Target.IsHero && dealDamage.Target.IsCharacter && HasDealt10OrMoreDamageThisRound(),
				DestroyCardResponse,
				TriggerType.DestroyCard,
				TriggerTiming.After
			);
		}

		private IEnumerator DestroyCardResponse(DealDamageAction action)
		{
			IEnumerator message = this.GameController.SendMessageAction("Hero targets dealt non-hero character cards 10 or more damage in a single round.", Priority.Medium, this.GetCardSource(), null, false);

			Log.Debug("Hero targets dealt non-hero character cards 10 or more damage in a single round.");
			IEnumerator destroy = base.DestroyCard(this.Card, false, null, null, null, null, null, null);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(message);
				yield return GameController.StartCoroutine(destroy);
			}
			else
			{
				this.GameController.ExhaustCoroutine(message);
				this.GameController.ExhaustCoroutine(destroy);
			}
			yield break;
		}

		private bool HasDealt10OrMoreDamageThisRound()
		{
			return GetDamageAmountFromHeroTargetsToNonHeroCharacterCardsThisRound() >= 10;
		}

		private int GetDamageAmountFromHeroTargetsToNonHeroCharacterCardsThisRound()
		{
			// Counts only damage since this card was played this round; damage before it entered
			// play does not count toward 10.
			return (from e in this.GameController.Game.Journal.DealDamageEntriesThisRoundSinceCardWasPlayed(this.Card)
					where e.SourceCard != null && e.SourceCard.IsHero && e.SourceCard.IsTarget && !e.TargetCard.IsHero && e.TargetCard.IsCharacter
					select e.Amount).Sum();
		}

		public override IEnumerator Play()
		{
			// When this card enters play, destroy all environment cards other than this card.
			IEnumerator destroyE = this.DestroyCards(DecisionMaker, (Card card) => card.IsEnvironment && card != Card);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(destroyE);
			}
			else
			{
				this.GameController.ExhaustCoroutine(destroyE);
			}
			yield return null;
			yield break;
		}
	}
}
