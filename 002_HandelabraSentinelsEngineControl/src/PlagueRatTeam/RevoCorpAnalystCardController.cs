/*
 * The first time each turn the team character is dealt damage, this card plays the top card of
 * this turn taker's deck. At the start of this turn taker's turn, its trash is shuffled back into
 * its deck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection.Emit;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;
namespace Handelabra.Sentinels.Engine.Controller.PlagueRatTeam
{
	public class RevoCorpAnalystCardController : CardController
	{
		public RevoCorpAnalystCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
		/// <summary>
		/// Card property key; HasBeenSetToTrueThisTurn scopes it to the current turn.
		/// </summary>
		private const string WasDealtDamageThisTurn = "PlagueRatWasDealtDamageThisTurn";
		public override void AddTriggers()
		{
			// The condition tests the flag, so only the first damage to the character in a turn
			// plays a card.
			this.AddTrigger((DealDamageAction dd) => !this.HasBeenSetToTrueThisTurn(WasDealtDamageThisTurn) && dd.DidDealDamage && dd.Target == this.CharacterCard, new Func<DealDamageAction, IEnumerator>(this.PlayTopCardWithMessageResponse), TriggerType.PlayCard, TriggerTiming.After);
			// Runs only on this turn taker's own turn.
			base.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => base.ShuffleTrashIntoDeck(this.TurnTaker), TriggerType.ShuffleTrashIntoDeck);
		}

		private IEnumerator PlayTopCardWithMessageResponse(DealDamageAction dd)
		{
			// Set before the card is played, so damage caused by that card cannot trigger a second
			// play this turn.
			this.SetCardPropertyToTrueIfRealAction(WasDealtDamageThisTurn);
			IEnumerator coroutine = this.PlayTopCardOfDeck(this.TurnTakerController, false, 1, false, null, null, null, false, null, false, false, true);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}
	}
}
