/*
 * One-shot villain card whose play restores 10 HP to the villain character card and ends once the
 * gain has run.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.BaronBlade
{
	public class FleshRepairNanitesCardController : CardController
	{
		public FleshRepairNanitesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
		//When this card is played, Baron Blade regains 10 HP.
        public override IEnumerator Play()
		{
			// The gain is only built here; it takes effect when it is started or exhausted below.
			IEnumerator coroutine = GainHP(CharacterCard, 10);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}
	}
}
