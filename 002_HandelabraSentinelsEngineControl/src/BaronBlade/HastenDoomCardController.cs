/*
 * One-shot villain card that deals 2 Toxic damage from the villain character to each hero target,
 * then plays the top card of the villain deck.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.BaronBlade
{
	public class HastenDoomCardController : CardController
	{
		public HastenDoomCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}


        public override IEnumerator Play()
		{
			//Baron Blade deals each hero target 2 toxic damage.
			var damage = DealDamage(CharacterCard, (Card c) => c.IsHero, 2, DamageType.Toxic);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(damage);
			}
			else
			{
				// Unlike the second step, this branch yields nothing after exhausting, so the card
				// play follows straight on.
				GameController.ExhaustCoroutine(damage);
			}

			//Play the top card of the villain deck.
			var playTheTopCardCoroutine = base.PlayTopCardOfDeck(this.TurnTakerController, false);
			// The top card is played only after all the damage has been dealt.
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(playTheTopCardCoroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(playTheTopCardCoroutine);
				yield return null;
			}
		}
	}
}
