using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.RookCity
{
	public class ScumAndVillainyCardController : CardController
	{
		public ScumAndVillainyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			this.SpecialStringMaker.ShowVillainCharacterCardWithHighestHP(1, 1);
		}

		public override void AddTriggers()
		{
			// At the end of this card's turn, play the top card of the villain deck.
			this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction pca) => this.PlayTheTopCardOfTheVillainDeckWithMessageResponse(pca), TriggerType.PlayCard, null);

			// At the start of this card's turn, the villain character card with the highest HP deals each hero target H - 1 melee damage.
			// Then, destroy this card.
			AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction pca) => DealDamageThenDestroyResponse(pca), new TriggerType[]
			{
				TriggerType.DealDamage, 
				TriggerType.DestroyCard
			});
		}

		/// <summary>
		/// Deals damage first and then destroys the card. If the order were reversed, the damage
		/// would come from a card no longer in play.
		/// </summary>
		private IEnumerator DealDamageThenDestroyResponse(PhaseChangeAction action)
		{
			// With no direct source, the damage comes from the villain character card with the
			// highest HP. With H = 4 each hero target takes 3.
			IEnumerator coroutine = this.DealDamage(null, (Card c) => c.IsHero, H - 1, DamageType.Melee, false, false, null, null, null, false, null,
					new TargetInfo(HighestLowestHP.HighestHP, 1, 1, new LinqCardCriteria(c => c.IsVillainCharacterCard, "the villain character card with the highest HP")), false);
			IEnumerator destroySelfCoroutine = DestroyCard(base.Card, false);
			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
				yield return this.GameController.StartCoroutine(destroySelfCoroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				this.GameController.ExhaustCoroutine(destroySelfCoroutine);
				yield return null;
			}
		}
	}
}
