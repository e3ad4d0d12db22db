/*
 * Plays a villain card that runs three effects in a fixed order: the character card regains H HP,
 * then deals each hero target 1 psychic damage, then the top card of its own deck is played.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Kismet
{
	public class FortunesSmileCardController : CardController
	{
		public FortunesSmileCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			//Kismet regains H HP.
            IEnumerator coroutine = GainHP(CharacterCard, H);
            //Kismet deals each hero target 1 psychic damage.
            IEnumerator damageCoroutine = DealDamage(CharacterCard, (Card c) => c.IsHero, 1, DamageType.Psychic);
            //Kismet plays the top card of its deck.
            IEnumerator playTopCardCoroutine = PlayTopCardOfDeck(this.TurnTakerController);
			// Both branches run the three coroutines in the same order. Under Unity each is
			// yielded, so the next waits for it. Otherwise each is exhausted to completion before
			// the next starts.
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
				yield return GameController.StartCoroutine(damageCoroutine);
                yield return GameController.StartCoroutine(playTopCardCoroutine);
				yield break;
			}
			GameController.ExhaustCoroutine(coroutine);
			GameController.ExhaustCoroutine(damageCoroutine);
            GameController.ExhaustCoroutine(playTopCardCoroutine);
			yield break;
		}
	}
}
