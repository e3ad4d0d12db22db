using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Setback
{
    public class UncharmedLifeCardController : SetbackCardController
    {
		public UncharmedLifeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Show the Unlucky Pool
			SpecialStringMaker.ShowTokenPool(this.UnluckyPool);
		}

		/// <summary>
		/// The trigger fires only while the pool is non-empty, for positive damage to a hero target
		/// other than Setback's character card.
		/// </summary>
		public override void AddTriggers()
		{
			// Whenever another hero target would be dealt damage, if the Unlucky Pool has at least 1 token, 
			// remove 2 tokens from the Unlucky Pool to redirect that damage to the Setback character. 
			// If the damage could not be redirected, you may remove 2 tokens from the pool instead.
			this.AddTrigger((DealDamageAction dd) =>
				UnluckyPool.CurrentValue > 0 &&
				dd.Target.IsHero && dd.Amount > 0 && dd.Target != this.CharacterCard,
				new Func<DealDamageAction, IEnumerator>(this.RemoveTokensToRedirectDamageResponse),
				new TriggerType[]
				{
					TriggerType.ModifyTokens,
					TriggerType.RedirectDamage
				}, TriggerTiming.Before, null, false, true, new bool?(true), false, null, null);
		}

		private IEnumerator RemoveTokensToRedirectDamageResponse(DealDamageAction dd)
		{
			// Outside a real action the response only previews the redirect, removing no tokens
			// and asking no question.
			if (IsRealAction())
			{
                if (dd.IsRedirectable)
				{
					// Remove 2 tokens to redirect.
					List<RemoveTokensFromPoolAction> storedResults = new List<RemoveTokensFromPoolAction>();
					// The damage action is passed along with the removal, tying the token loss to
					// this damage.
					IEnumerator coroutine = RemoveTokensFromPool(UnluckyPool, 2, storedResults, true, dd);
					if (this.UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
					// If the pool has less than two tokens, this function will return false
					if (DidRemoveTokens(storedResults, 2))
					{
						// The redirect runs only after exactly 2 tokens were confirmed removed; a
						// pool holding 1 token passes the trigger condition yet never redirects.
						coroutine = RedirectDamage(dd, CharacterCard, false);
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
                else
				{
					// The damage cannot be redirected. Ask the player whether to remove tokens anyway.
					List<YesNoDecision> storedResultsDecisions = new List<YesNoDecision>();
					// When the damage is not redirectable, the player may still spend 2 tokens,
					// but the damage lands where it was going.
					IEnumerator coroutine = MakeYesNoAmountDecision(DecisionMaker, SelectionType.RemoveTokensNoRedirect, 2, false, false, storedResultsDecisions, null, null);
					if (this.UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
					if ((base.DidPlayerAnswerYes(storedResultsDecisions)))
					{
						coroutine = RemoveTokensFromPool(UnluckyPool, 2);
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
            else
            {
				// The preview mirrors the real path's requirement of at least 2 tokens, so a pool
				// of 1 shows no redirect.
				if (dd.IsRedirectable && UnluckyPool.CurrentValue >= 2)
				{
					IEnumerator simulatedCoroutine = RedirectDamage(dd, CharacterCard, true);
					if (this.UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(simulatedCoroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(simulatedCoroutine);
						yield return null;
					}
				}
			}
		}

        /// <summary>
        /// The power heals Setback's character card by 3 and then destroys this card, so it can be
        /// used once per copy in play.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
			// Gain 3 HP and destroy this card.
			var gainCoroutine = GainHP(this.CharacterCard, 3);
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(gainCoroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(gainCoroutine);
				yield return null;
			}

			var destroyThisCardResponse = DestroyCard(Card);
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(destroyThisCardResponse);
			}
			else
			{
				GameController.ExhaustCoroutine(destroyThisCardResponse);
				yield return null;
			}
		}
    }
}
