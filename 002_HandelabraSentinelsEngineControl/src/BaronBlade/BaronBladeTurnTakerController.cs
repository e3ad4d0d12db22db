/*
 * Sets up the villain side at game start, but only when the character card's controller is a
 * BaronBladeCharacterCardController. In that case it puts the card with identifier
 * MobileDefensePlatform into play and then shuffles the villain deck, with the character card
 * credited as the source of both. Under any other character controller StartGame does nothing.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.BaronBlade
{
	public class BaronBladeTurnTakerController : TurnTakerController
	{
		public BaronBladeTurnTakerController(TurnTaker turnTaker, GameController gameController) 
			: base(turnTaker, gameController)
		{
		}

		public override IEnumerator StartGame()
		{
            if (this.CharacterCardController is BaronBladeCharacterCardController)
            {
                Card platform = TurnTaker.GetCardByIdentifier("MobileDefensePlatform");
                // Both coroutines are built here but only act when run below; in both branches the
                // platform play finishes before the shuffle starts.
                IEnumerator coroutine = GameController.PlayCard(this, platform, true, null, false, null, null, false, null, null, null, false, false, true, new CardSource(this.CharacterCardController));
                IEnumerator shuffleCoroutine = GameController.ShuffleCards(TurnTaker.Deck, new CardSource(this.CharacterCardController));
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                    yield return GameController.StartCoroutine(shuffleCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    GameController.ExhaustCoroutine(shuffleCoroutine);
                    yield return null;
                }
            }

			yield break;
		}
	}
}
