/*
 * Lets the hero's power play a card from hand while a short-lived trigger sends the damage boosts,
 * damage reductions and healing of played Haka cards to a target the player picks. UsePower
 * registers that trigger, runs the play, then removes the trigger, so only actions whose
 * card-source chain leads back to this controller are touched. SelectBeneficiaryResponse rewrites
 * the pending action in place before it resolves. UseIncapacitatedAbility offers three separate
 * options chosen by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.Haka
{
	public class PrimeWardensHakaCharacterCardController : HeroCharacterCardController
	{
		public PrimeWardensHakaCharacterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// The list shown to players counts hand cards whose title contains "Haka", the same
			// title test the power's trigger uses.
			this.SpecialStringMaker.ShowListOfCardsAtLocation(base.HeroTurnTaker.Hand, new LinqCardCriteria((Card c) => c.Title.Contains("Haka"), "Haka", true, false, null, null));
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// Runs before the action resolves, so the beneficiary can still be changed. The
			// AssociatedCardSources check limits it to actions caused through this power, and the
			// title check leaves non-Haka cards played this way untouched.
			ITrigger statusEffectTrigger = AddTrigger<GameAction>((GameAction a) => 
				(a is AddStatusEffectAction || a is GainHPAction)
				&& a.CardSource.AssociatedCardSources.Any((CardSource cs) => cs.CardController == this)
				&& a.CardSource.Card.Title.Contains("Haka"),
				SelectBeneficiaryResponse, TriggerType.ModifyStatusEffect, TriggerTiming.Before);

			// Play a card from hand; effects of Haka cards played this way go to a chosen target.
			IEnumerator coroutine = SelectAndPlayCardFromHand(DecisionMaker, false, null, null, false, true, true);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// Removed once the play finishes, whether or not a card was played, so Haka cards
			// played by other means keep their normal targets.
			RemoveTrigger(statusEffectTrigger, false);
		}

		private IEnumerator SelectBeneficiaryResponse(GameAction a)
		{
			List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
			IEnumerator coroutine = SelectCard(DecisionMaker, SelectionType.SelectTargetFriendly, new LinqCardCriteria((Card c) => c.IsInPlayAndHasGameText && c.IsTarget, "target cards in play", false, false), storedResults, false, null);

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// If no target is chosen, the action resolves unchanged.
			if (DidSelectCard(storedResults))
			{
				Card theCard = GetSelectedCard(storedResults);

				if (a is AddStatusEffectAction)
				{
					AddStatusEffectAction asea = (a as AddStatusEffectAction);
					// An increase effect gets the chosen card as its damage source, so that card
					// deals more damage. A reduce effect gets it as its damage target, so that
					// card takes less. Other status effect types pass through unchanged.
					if (asea.StatusEffect is IncreaseDamageStatusEffect)
					{
						(asea.StatusEffect as IncreaseDamageStatusEffect).SourceCriteria.IsSpecificCard = theCard;
					} else if (asea.StatusEffect is ReduceDamageStatusEffect)
					{
						(asea.StatusEffect as ReduceDamageStatusEffect).TargetCriteria.IsSpecificCard = theCard;
					}
				} else if (a is GainHPAction)
				{
					(a as GainHPAction).HpGainer = theCard;
				}
			}
		}

		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			// An index outside 0 to 2 matches no case, and the ability does nothing.
			switch (index)
			{
					//One player may draw a card now
				case 0:
					{
						IEnumerator coroutine = SelectHeroToDrawCard(base.DecisionMaker, false, true, false, null, null, null);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(coroutine);
						}
						else
						{
							base.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}

						break;
					}


					//One player may use a power now
				case 1:
					{
						IEnumerator coroutine = SelectHeroToUsePower(base.DecisionMaker, false, true, false, null, null, true, true );
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(coroutine);
						}
						else
						{
							base.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
						break;
					}

					//Increase the next damage dealt by a target by 2
				case 2:
					{
						IEnumerator coroutine = SelectTargetAndIncreaseNextDamage(DecisionMaker, 2, null, 1);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(coroutine);
						}
						else
						{
							base.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
						break;
					}
			}

			yield break;
		}
	}
}
