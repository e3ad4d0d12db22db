using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Megalopolis
{
	/// <summary>
	/// Makes each hero lose an ongoing card or take psychic damage, and can be removed by one
	/// discard.
	/// </summary>
	public class ImpendingCasualtyCardController : CardController
	{
		public ImpendingCasualtyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			
		}

		public override void AddTriggers()
		{
			// At the start of the environment turn, each hero destroys 1 of their ongoing cards.
			// If a hero does not destroy an ongoing card this way, this card deals that hero 3 psychic damage.
			AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DestroyOngoingResponse, new TriggerType[] { TriggerType.DestroyCard, TriggerType.DealDamage });

			// At the end of the environment turn, 1 player may discard 1 card to destroy this card.
			AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, OnePlayerMayDiscardOneCardToDestroyThisCardResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard });
		}

		public override IEnumerator Play()
		{
			yield return null;
		}

		// At the start of the environment turn, each hero destroys 1 of their ongoing cards.
		// If a hero does not destroy an ongoing card this way, this card deals that hero 3 psychic damage.
		private IEnumerator DestroyOngoingResponse(PhaseChangeAction phaseChange)
		{
			// Receives one entry per destroy action so heroes who destroyed nothing can be found
			// afterward.
			List<DestroyCardAction> storedResults = new List<DestroyCardAction>();

			// Each player must destroy exactly 1 ongoing card (minimum and maximum both 1 here); a
			// hero with no ongoing cards destroys none.
			IEnumerator discardE = this.EachPlayerDestroysTheirCards(new LinqTurnTakerCriteria((TurnTaker tt) => true, "heroes with ongoing cards in play"), new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing", true, false, null, null), new int?(1), new int?(0), new int?(0), storedResults);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(discardE);
			}
			else
			{
				this.GameController.ExhaustCoroutine(discardE);
			}
			// Must run after the destroy step completes, because it reads the results that step
			// fills in.
			IEnumerable<HeroTurnTakerController> heroesThatDidNotDestroyCards = this.GetHeroesThatDidNotDestroyCards(storedResults);
			// Only hero character cards whose owner destroyed nothing take 3 psychic damage; a
			// hero with several character cards has each one hit.
			IEnumerator dealDamageE = this.DealDamage(this.Card, (Card c) => c.IsHeroCharacterCard && heroesThatDidNotDestroyCards.Contains(this.FindHeroTurnTakerController(c.Owner.ToHero())), 3, DamageType.Psychic);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(dealDamageE);
			}
			else
			{
				this.GameController.ExhaustCoroutine(dealDamageE);
			}
			yield break;
		}
	}
}
