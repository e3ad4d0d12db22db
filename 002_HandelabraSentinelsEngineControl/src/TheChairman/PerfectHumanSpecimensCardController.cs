/*
 * When played, The Chairman regains H + 1 HP if he is in play with game text, and then The
 * Operative regains H + 1 HP if she is in play with game text and not flipped. For example, with H
 * = 3, each eligible card regains 4 HP.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
	public class PerfectHumanSpecimensCardController : ChairmanOperativeCardController
	{
		public PerfectHumanSpecimensCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			if(TheChairmanCharacterCard.IsInPlayAndHasGameText)
            {
				IEnumerator coroutine = GainHP(TheChairmanCharacterCard, H + 1);
				if(UseUnityCoroutines)
                {
					yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
            }
			// A flipped Operative is skipped even while still in play.
			if(TheOperativeCharacterCard.IsInPlayAndHasGameText && !TheOperativeCharacterCard.IsFlipped)
            {
				IEnumerator coroutine = GainHP(TheOperativeCharacterCard, H + 1);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
			yield break;
		}
	}
}
