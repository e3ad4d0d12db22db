using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Kismet
{
	/// <summary>
	/// One-shot card that heals Kismet, damages heroes, then plays another villain card.
	/// </summary>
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
            IEnumerator coroutine2 = DealDamage(CharacterCard, (Card c) => c.IsHero, 1, DamageType.Psychic);
            //Kismet plays the top card of its deck.
            IEnumerator coroutine3 = PlayTopCardOfDeck(this.TurnTakerController);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
				yield return GameController.StartCoroutine(coroutine2);
                yield return GameController.StartCoroutine(coroutine3);
				yield break;
			}
			GameController.ExhaustCoroutine(coroutine);
			GameController.ExhaustCoroutine(coroutine2);
            GameController.ExhaustCoroutine(coroutine3);
			yield break;
		}
	}
}
