/*
 * Ends the game as an environment defeat as soon as this card is found at zero or fewer hit
 * points. It checks before every game action rather than waiting for the card to be destroyed.
 */
using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.MobileDefensePlatform
{
    public class PropulsionSystemsCardController : CardController
    {
		/// <summary>
		/// Latches to true once the game-over response starts, so the trigger stops matching and
		/// the game over is requested only once.
		/// </summary>
		private bool _doneChecking;

		public PropulsionSystemsCardController(Card card, TurnTakerController turnTakerController) 
			: base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
			// Fires before any GameAction of any type and reads the card's current hit points each
			// time, so 0 or -2 matches while 1 does not.
			base.AddTrigger<GameAction>((GameAction a) => !_doneChecking && this.Card.HitPoints.Value <= 0, new Func<GameAction, IEnumerator>(this.CheckIfGameOverResponse), Handelabra.Sentinels.Engine.Model.TriggerType.GameOver, TriggerTiming.Before, ActionDescription.Unspecified, false, true, null, false, null);
        }

		private IEnumerator CheckIfGameOverResponse(GameAction a)
		{
			// Set before the game over starts, so actions raised while it runs fail the trigger
			// criteria instead of re-entering this response.
			_doneChecking = true;

			IEnumerator coroutine = base.GameOver(EndingResult.EnvironmentDefeat, "The Propulsion System has been disabled. The Mobile Defense Platform is falling... Falling...");
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}
    }
}
