/*
 * Runs an environment card with three triggers. At the start of its own turn it deals 7 fire
 * damage. At the start of each hero turn it adds a response that skips that turn to destroy the
 * card. When destroyed, it plays Obsidian Field from the environment trash if one is there, and
 * otherwise reports that none was found.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.InsulaPrimalis
{
	public class VolcanicEruptionCardController : CardController
	{
		/// <summary>
		/// Compared with each trash card's Identifier, so it must match the identifier string, not
		/// the displayed title.
		/// </summary>
		private string OBSIDIAN_FIELD_IDENTIFIER = "ObsidianField";

		public VolcanicEruptionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			
		}

		public override void AddTriggers()
		{
			// Matches only this card's own turn taker, so the damage happens once per environment
			// turn.
			this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DealFireDamageResponse, new TriggerType[] { TriggerType.DealDamage });
			// Any hero turn taker matches, so this response is offered at the start of every
			// hero's turn.
			this.AddStartOfTurnTrigger((TurnTaker tt) => tt.IsHero, SkipTheirTurnToDestroyThisCardResponse, new TriggerType[] { TriggerType.SkipTurn, TriggerType.DestroyCard });
			this.AddWhenDestroyedTrigger(MoveObsidianFieldResponse, TriggerType.PlayCard);
		}
		
		// At the start of the environment turn, this card deals each target 7 fire damage.
		private IEnumerator DealFireDamageResponse(PhaseChangeAction phaseChange)
		{
			// The criteria accepts every card, so no target is filtered out.
			IEnumerator dealDamageE = DealDamage(this.Card, (Card card) => true, 7, DamageType.Fire);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(dealDamageE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(dealDamageE);
			}
			yield break;
		}
		
		// When this card is destroyed, put a copy of Obsidian Field in play from the environment trash.
		private IEnumerator MoveObsidianFieldResponse(DestroyCardAction destroy)
		{
            // Only the environment's own trash is searched and only the first match is taken. With
            // two copies in the trash, one stays there.
            Card cardToPlayCard = (from c in TurnTaker.Trash.Cards
							   where c.Identifier == OBSIDIAN_FIELD_IDENTIFIER
							   select c).FirstOrDefault();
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
				// The same text is sent to players as a message and also written to the debug log.
				IEnumerator message = this.GameController.SendMessageAction("Volcanic Eruption tried to move a copy of Obsidian Field into play, but there were none in the environment trash.", Priority.Medium, this.GetCardSource(), null, false);
				if (this.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(message);
				}
				else
				{
					this.GameController.ExhaustCoroutine(message);
				}
				Log.Debug("Volcanic Eruption tried to move a copy of Obsidian Field into play, but there were none in the environment trash.");
			}
			yield break;
		}
	}
}
