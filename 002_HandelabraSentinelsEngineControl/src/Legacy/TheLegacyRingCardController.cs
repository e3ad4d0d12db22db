/*
 * Gives this player one extra power during each of their power phases through a trigger. A
 * separate extra-power step also runs once when the card is played.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
	public class TheLegacyRingCardController : CardController
	{
		public TheLegacyRingCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			// You may use an additional power during your {Phase.UsePower} phase.
			AddAdditionalPhaseActionTrigger((TurnTaker tt) => tt == TurnTaker, Phase.UsePower, 1);
		}

		public override IEnumerator Play()
		{
			IEnumerator increasePowerE = AddAdditionalPhaseActionPlay(Phase.UsePower, 1);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(increasePowerE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(increasePowerE);
				yield return null;
			}

			yield break;
		}

		/// <summary>
		/// Fixed at false even though Play is overridden; code that checks this property sees no
		/// active play method.
		/// </summary>
		public override bool DoesHaveActivePlayMethod
		{
			get
			{
				return false;
			}
		}
	}
}
