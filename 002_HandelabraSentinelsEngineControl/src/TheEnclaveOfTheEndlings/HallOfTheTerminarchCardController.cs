/*
 * At the end of its own turn, checks whether a card with the JansaViDero identifier is in play and
 * not under another card. If so, that card deals each non-environment target 2 sonic damage and
 * this card is then destroyed. Otherwise the top card of the environment deck is played. The
 * presence check goes through the game controller, while GetJansa looks among in-play cards with
 * game text for the damage source.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
	public class HallOfTheTerminarchCardController : CardController
	{
		/// <summary>
		/// Identifier used both for the in-play check and for the lookup in GetJansa.
		/// </summary>
		private string JANSA_VI_DERO_IDENTIFIER = "JansaViDero";

		public HallOfTheTerminarchCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			//"At the end of the turn, if Jansa Vi Dero is in play, she deals each non-environment target 2 sonic damage and then Hall of the Terminarch is destroyed."
			//"Otherwise, play the top card of the environment deck."
			base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, TerminarchResponse, TriggerType.DealDamage);
		}

		private IEnumerator TerminarchResponse(PhaseChangeAction phaseChange)
		{
			if (GameController.IsCardInPlayAndNotUnderCard(JANSA_VI_DERO_IDENTIFIER))
			{
				IEnumerator damageCoroutine = DealDamage(GetJansa(), (Card c) => !c.IsEnvironment, 2, DamageType.Sonic);
				IEnumerator destroyCoroutine = DestroyCard(Card);
				if (base.UseUnityCoroutines)
				{
					// The two coroutines run in sequence, so the destroy only starts after all the
					// sonic damage has resolved.
					yield return base.GameController.StartCoroutine(damageCoroutine);
					yield return base.GameController.StartCoroutine(destroyCoroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(damageCoroutine);
					base.GameController.ExhaustCoroutine(destroyCoroutine);
				}
			} else
			{
				// Reuses the base response, passing the phase change through.
				IEnumerator coroutine = PlayTheTopCardOfTheEnvironmentDeckWithMessageResponse(phaseChange);
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
				}
			}

			yield break;
		}

		private Card GetJansa()
		{
			// Returns the first match, or null when no in-play card with game text has this
			// identifier.
			return this.GameController.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.Identifier == JANSA_VI_DERO_IDENTIFIER).FirstOrDefault();
		}
	}
}
