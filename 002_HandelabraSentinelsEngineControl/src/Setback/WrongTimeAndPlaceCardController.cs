using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Setback
{
    public class WrongTimeAndPlaceCardController : SetbackCardController
    {
		/// <summary>
		/// Prefix for the per-target property key that records which hero targets have already
		/// triggered this turn.
		/// </summary>
		private const string WouldBeDealtDamage = "HeroTargetWouldBeDealtDamage";
		public WrongTimeAndPlaceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			// Show the Unlucky Pool
			SpecialStringMaker.ShowTokenPool(this.UnluckyPool);
		}

        /// <summary>
        /// The trigger fires once per hero target per turn, keyed on the target, so repeated hits
        /// on the same hero skip it.
        /// </summary>
        public override void AddTriggers()
        {
			// Whenever a hero target would be dealt damage, first each player may (...)
			this.AddTrigger((DealDamageAction dd) =>
				dd.Target.IsHero &&
				!HasBeenSetToTrueThisTurn(GeneratePerTargetKey(WouldBeDealtDamage, dd.Target)),
					// Accounts for players doing this once per hero, rather than once per damage
				new Func<DealDamageAction, IEnumerator>(this.MaybeRedirectResponse),
				new TriggerType[] 
				{
					TriggerType.ModifyTokens,
					TriggerType.RedirectDamage
				},
				TriggerTiming.Before);

			// At the start of his turn, shuffle this card into his deck.
			AddStartOfTurnTrigger(
				(TurnTaker tt) => tt == TurnTaker,
				(PhaseChangeAction p) => ShuffleCardIntoLocation(DecisionMaker, Card, this.TurnTaker.Deck, true),
				TriggerType.ShuffleCardIntoDeck
			);
		}

		private IEnumerator MaybeRedirectResponse(DealDamageAction dd)
		{
			// Each player may say whether they are redirecting damage to a hero other than the Setback character.
			// (This check is now done in the AddTrigger condition.)
			SetCardPropertyToTrueIfRealAction(GeneratePerTargetKey(WouldBeDealtDamage, dd.Target));
				// It's possible that each player will end up seeing the 'redirect ?' message;
					// probably a limitation of being unable to anticipate the outcome of a damage action 
					// in advance
			if (dd.Target != CharacterCard)
			{
				// [! If damage can be redirected ]
				if (dd.IsRedirectable)
				{
					// * The player who would take the damage either chooses to redirect the damage as a normal effect, 
					// or they remove X tokens( where X is the amount of damage ) to move the damage as a normal effect. 

					List<Function> functions = new List<Function>();
					// The redirect option is always offered; the message explains why the token
					// option may be disabled.
					functions.Add(new Function(DecisionMaker,
						"Redirect " + dd.Amount + " " + dd.DamageType + " damage to " + CharacterCard.Title,
						SelectionType.RedirectDamage,
						() => RedirectDamage(dd, CharacterCard, false),
						forcedActionMessage: TurnTaker.Name + " does not have enough tokens in his unlucky pool to redirect the damage to a target other than himself."));
					// Removing tokens costs one per point of damage; for 3 damage the pool must
					// hold at least 3, else this option is disabled.
					functions.Add(new Function(DecisionMaker,
						"Remove " + dd.Amount + " " + dd.Amount.ToString_SingularOrPlural("token", "tokens") + " from your unlucky pool",
						SelectionType.RemoveTokens,
						() => RemoveTokensAndRedirect(dd),
						UnluckyPool.CurrentValue >= dd.Amount));

					IEnumerator coroutine = SelectAndPerformFunction(DecisionMaker, functions);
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
				// [! Else, damage cannot be redirected ]
				else
				{
					// * The player who would be dealt the damage may remove the tokens as a normal effect.
					List<YesNoDecision> storedResults = new List<YesNoDecision>();
					// For unredirectable damage the token cost still equals the damage amount, and
					// paying it does not change the damage.
					IEnumerator coroutine = MakeYesNoAmountDecision(
						DecisionMaker, 
						SelectionType.RemoveTokensNoRedirect, 
						dd.Amount, false, false, storedResults, null, null);
					if (this.UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
					if ((base.DidPlayerAnswerYes(storedResults)))
					{
						coroutine = RemoveTokensFromPool(UnluckyPool, dd.Amount);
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
				// If the character card would be dealt damage and the pool holds enough tokens, remove them and redirect the damage.
				if (UnluckyPool.CurrentValue >= dd.Amount && UnluckyPool.CurrentValue >= dd.Amount)
				{
					IEnumerator coroutine = RemoveTokensAndRedirect(dd);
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

		/// <summary>
		/// Tokens are removed first, then any target may be chosen as the new recipient, including
		/// the original one.
		/// </summary>
		private IEnumerator RemoveTokensAndRedirect(DealDamageAction dd)
		{
			IEnumerator coroutine = RemoveTokensFromPool(UnluckyPool, dd.Amount);
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			coroutine = base.SelectTargetAndRedirectDamage(dd, (Card c) => true);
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
