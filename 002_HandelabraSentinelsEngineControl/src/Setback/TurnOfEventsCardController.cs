/*
 * Implements a card play that removes H tokens from the Unlucky pool. Only if at least H are
 * reported removed does each other player get to use a power; otherwise a message about the
 * shortfall is sent. After either branch, the character card deals itself 2 psychic damage. The
 * removal results are collected in a list so the count can be read back before the branch is
 * chosen.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Setback
{
    public class TurnOfEventsCardController : SetbackCardController
    {
		public TurnOfEventsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			// Show the Unlucky Pool
			SpecialStringMaker.ShowTokenPool(this.UnluckyPool);
		}

        public override IEnumerator Play()
		{
			// Remove {H} tokens from the Unlucky Pool. If Setback did, each other player may use a power.
			List<RemoveTokensFromPoolAction> storedResults = new List<RemoveTokensFromPoolAction>();
			IEnumerator coroutine = RemoveTokensFromPool(UnluckyPool, H, storedResults);
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
            // For example, with H = 4 and 3 tokens reported removed, tokens is 3, the check fails
            // and the message branch runs.
            int tokens = GetNumberOfTokensRemoved(storedResults);
			if (tokens >= H)
			{
				// The criteria keep every turn taker except this card's own, so the card's owner
				// is left out.
				coroutine = EachPlayerUsesAPower(DecisionMaker, new LinqTurnTakerCriteria((TurnTaker tt) => tt != this.TurnTaker, "active heroes other than " + this.TurnTaker.Name), 0);
				if (this.UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
            }
            else
			{
				coroutine = base.SendMessageAboutInsufficientTokens(tokens, "the other players may not use a power.");
				if (this.UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
            }

			// Deal Setback 2 psychic damage.
			coroutine = DealDamage(CharacterCard, CharacterCard, 2, DamageType.Psychic);
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
		}
	}
}
