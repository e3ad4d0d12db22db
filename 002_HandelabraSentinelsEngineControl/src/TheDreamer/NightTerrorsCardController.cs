/*
 * Resolves a one-shot attack in which the Dreamer's character card deals psychic damage to every
 * non-villain target, scaled by the number of projections in play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheDreamer
{
	public class NightTerrorsCardController : CardController
	{
		public NightTerrorsCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// {Dreamer} deals each non-villain target X psychic damage, where X equals 1 plus the number of projections in play.
            Func<Card, int?> damageAmount = (Card card) => FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsProjection).Count() + 1;
            IEnumerator coroutine;
            // The amount is passed as a function, so the damage call works out the count of
            // in-play projections with game text plus 1 instead of a number fixed here; with 2
            // projections, each target takes 3.
            coroutine = DealDamage(this.CharacterCard, (Card c) => !c.IsVillain, damageAmount, DamageType.Psychic);
			if (base.UseUnityCoroutines)
			    yield return base.GameController.StartCoroutine(coroutine);
			else
			{
			    base.GameController.ExhaustCoroutine(coroutine);
			    yield return null;
			}
		}
	}
}
