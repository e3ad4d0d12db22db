/*
 * Runs an environment card whose start-of-turn trigger first deals fire damage to hero cards. It
 * then looks in the environment trash for Impending Casualty and plays it, or sends a message and
 * writes a debug log line when none is there. Impending Casualty, in this same namespace, has its
 * own start-of-turn trigger that makes heroes destroy ongoing cards.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Megalopolis
{
	public class TargetingInnocentsCardController : CardController
	{
		/// <summary>
		/// Matched against Identifier, not the card title.
		/// </summary>
		private string IMPENDING_CASUALTY = "ImpendingCasualty";

		public TargetingInnocentsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			
		}

		public override void AddTriggers()
		{
			// At the start of the environment turn, this card deals each hero H - 1 fire damage and puts the Impending Casualty card from the environment trash into play.
			AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DealDamageResponse, new TriggerType[] { TriggerType.DealDamage, TriggerType.PlayCard });
		}

		public override IEnumerator Play()
		{
			yield return null;
		}

		private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
		{
			// The damage scales with H. When H is 4, each matched hero card takes 3 fire damage;
			// when H is 1, the amount is 0.
			IEnumerator dealDamageE = this.DealDamage(this.Card, (Card card) => card.IsHero, base.GameController.Game.H - 1, DamageType.Fire);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(dealDamageE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(dealDamageE);
			}

			// Searches all cards but keeps only those in this turn taker's trash with the matching
			// identifier. FirstOrDefault gives null when there are none, which leads to the else
			// branch.
			Card cardToPlayCard = (from card in this.GameController.FindCardsWhere((Card card) => card.Location == this.TurnTaker.Trash && card.Identifier == IMPENDING_CASUALTY, true)
							   select card).FirstOrDefault();
			if (cardToPlayCard != null)
			{
				IEnumerator playCardE = this.PlayCard(cardToPlayCard, true, null, false, null, false, null);
				if (this.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(playCardE);
				}
				else
				{
					this.GameController.ExhaustCoroutine(playCardE);
				}
			}
			else
			{
				IEnumerator message = this.GameController.SendMessageAction("Targeting Innocents did not put Impending Casualty into play because there were none in the environment trash.", Priority.Medium, this.GetCardSource(), null, false);
				if (this.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(message);
				}
				else
				{
					this.GameController.ExhaustCoroutine(message);
				}
				Log.Debug("Targeting Innocents did not put Impending Casualty into play because there were none in the environment trash.");
			}
			yield break;
		}
	}
}
