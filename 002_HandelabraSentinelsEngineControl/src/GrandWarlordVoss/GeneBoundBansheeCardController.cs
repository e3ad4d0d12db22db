/*
 * Gene-bound card that keeps the base immunity and end-of-turn trigger but overrides the response
 * to deal 3 sonic damage to one hero.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
	public class GeneBoundBansheeCardController : GeneBoundCardController
	{
		
		public GeneBoundBansheeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

			// Sonic here drives only the inherited immunity; the override below hard-codes its own
			// damage type and amount.
			DamageType = DamageType.Sonic;

		}

		// Deal 3 sonic damage to the hero with the most ongoing cards in play.
		protected override IEnumerator EndOfTurnResponse(PhaseChangeAction phaseChange)
		{
			// Heroes are ranked by how many of their in-play cards pass c.IsOngoing, and one hero
			// character card is hit.
			IEnumerator coroutine = this.DealDamageToMostCardsInPlay(base.Card, 1, new LinqCardCriteria((Card c) => c.IsHeroCharacterCard, "the hero with the most ongoing cards", true, false, null, null), 3, DamageType.Sonic, false, false, null, 1, new Func<Card, bool>((Card c) => c.IsOngoing), false, null, SelectionType.MostOngoingCardsInPlay);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;;
		}
	}
}
