/*
 * Plays a card that restores 3 HP to this hero's character card, either yielded as a coroutine or
 * exhausted in place depending on UseUnityCoroutines.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheWraith
{
	public class SutureSelfCardController : CardController
	{
		public SutureSelfCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

		public override IEnumerator Play()
		{
			IEnumerator gainHP = GainHP(CharacterCard, 3);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(gainHP);
			}
			else
			{
				base.GameController.ExhaustCoroutine(gainHP);
			}
			yield break;
		}
	}
}
