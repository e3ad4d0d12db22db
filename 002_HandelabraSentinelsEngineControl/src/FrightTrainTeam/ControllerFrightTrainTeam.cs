using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.FrightTrainTeam
{
	//VILLAINS

	public class UnstoppableMomentumCardController : CardController
	{
		//==============================================================
		// On PlayCard:
		// Unstoppable Momentum deals the hero character with the highest 
		// HP 2 melee damage. If this damage was delt to a hero, 
		// that hero may discard a card. If she does not discard a 
		// card, Unstoppable Momentum deals that hero 2 additional 
		// melee damage.
		//==============================================================

		public UnstoppableMomentumCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// The hint shows the one hero character card with the highest HP, matching the single
			// target chosen in Play.
			this.SpecialStringMaker.ShowHeroCharacterCardWithHighestHP(1, 1);
		}

		public override IEnumerator Play()
		{
			//Store the result of this damage so we can see if it was delt to a hero
			List<DealDamageAction> storedResults = new List<DealDamageAction>();

			//Deal 2 melee damage to the hero character with the highest HP
			IEnumerator coroutine = DealDamageToHighestHP(
				CharacterCard, 
				1, 
				(Card c) => c.IsHeroCharacterCard, 
				2,
				DamageType.Melee,
				false, 
				false, 
				storedResults, 
				1,
				null,
				null,
				true);

			// Each coroutine is either started through Unity or run to completion at once; both
			// branches must finish the step before the next one reads its stored results.
			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// Only the first stored damage result is used, since at most one target is chosen; if
			// none was recorded, the discard and follow-up damage are skipped.
			DealDamageAction dd = storedResults.FirstOrDefault();

			// The damage may have been redirected or the target may have changed, so the check
			// confirms the card actually hit is a hero owned by a hero player before asking that
			// player to discard.
			if (dd != null && dd.Target != null && dd.Target.IsHero && dd.Target.Owner.IsHero)
			{
				//Store the result of this discard
				List<DiscardCardAction> storedResultsDiscard = new List<DiscardCardAction>();

				//The damaged hero may discard a card
				HeroTurnTakerController hero = GameController.FindHeroTurnTakerController(dd.Target.Owner.ToHero());
				// The discard is optional, so an empty result list means the hero declined or had
				// nothing to discard.
				coroutine = base.SelectAndDiscardCard(hero, true, null, storedResultsDiscard, SelectionType.DiscardCard, null);

				if (base.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}

				//If no card was discarded:
				if (storedResultsDiscard.Count() != 1)
				{
					//She selects not to discard, deal her 2 melee damage
					coroutine = DealDamage(CharacterCard, dd.Target, 2, DamageType.Melee);

					if (base.UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(coroutine);
					}
					else
					{
						this.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}		
				}	
			}
		}

	}




	//FRIGHT TRAIN

	public class TheCrackjawCrewCardController : CardController
	{
		//==============================================================
		// At the end of the villain Turn, The Crackjaw Crew 
		// deals the hero target with the highest HP 
		// 1 energy damage.
		// While the Sentinels are active in this game, increase damage 
		// that The Crackjaw Crew deals by 1 for each 
		// active Sentinel character card.
		//==============================================================

		public TheCrackjawCrewCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// The hint's second argument matches the trigger's final argument, so the hint and the
			// end-of-turn damage describe the same target count.
			base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
		}

		public override void AddTriggers()
		{
			//At the end of the villain Turn, The Crackjaw Crew deals the hero target with the highest HP 1 energy damage.
			this.AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.Card, (Card c) => c.IsHero, TargetType.HighestHP, 1, DamageType.Energy, false, false, 1, 1);

			//While the Sentinels are active in this game, increase damage that The Crackjaw Crew deals by 1 for each active Sentinel character card.
			if (this.IsTurnTakerActiveInThisGame("TheSentinels"))
			{
				// The active check is repeated inside the trigger so the increase stops if the
				// Sentinels leave play later; each active character card adds 1, so three active
				// cards turn 1 damage into 4.
				this.AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.Card) && this.IsTurnTakerActiveInThisGame("TheSentinels"), (DealDamageAction dd) => FindTurnTakerController("TheSentinels").CharacterCards.Where(c => c.IsActive).Count());
			}	
		}

	}






	//DIRECTOR

	public class LastStopCardController : CardController
	{
		//==============================================================
		// When played, reveal the top card of the environment deck.
		// If it is a target deal the hero target with the highest HP damage equal to half its HP.
		// Discard the revealed card.
		//==============================================================

		public LastStopCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1);
		}

		public override IEnumerator Play()
		{
			//Reveal the top card of the environment deck...
			TurnTaker environment = this.FindEnvironment().TurnTaker;
			List<RevealCardsAction> storedResults = new List<RevealCardsAction>();
			// The revealed card is kept in storedResults so the later step can read it, and it
			// stays in the environment's revealed area until the cleanup moves it.
			IEnumerator coroutine = base.RevealCards(environment.Deck, 1, null, false, RevealedCardDisplay.Message, storedResults);

			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// This is null when the environment deck is empty and nothing was revealed; in that
			// case only the cleanup runs.
			Card revealedCard = base.GetRevealedCard(storedResults, false);

			//If it is a target
			if (revealedCard != null)
			{
				if (revealedCard.IsTarget)
				{
					//Deal the hero target with the highest HP damage equal to half its HP.
					int damage = revealedCard.HitPoints.Value / 2;
					// Integer division rounds down, so a target with 9 HP deals 4 damage, and one
					// with 1 HP deals 0, which skips the damage step.
					if (damage > 0)
					{
						coroutine = this.DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, damage, DamageType.Projectile);

						if (base.UseUnityCoroutines)
						{
							yield return this.GameController.StartCoroutine(coroutine);
						}
						else
						{
							this.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
					}
				}
				else
				{
					coroutine = base.SendMessage(revealedCard.Title + " does not have HP, so Last Stop does not cause " + this.CharacterCard.Title + " to deal damage.", Priority.Low, null);

					if (base.UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(coroutine);
					}
					else
					{
						this.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}

			//Discard the revealed card
			List<Location> locations = new List<Location>();
			locations.Add(environment.Revealed);
			// Cleanup runs on every path, including non-targets and zero-damage reveals, so the
			// revealed card always goes to the environment trash.
			coroutine = base.CleanupCardsAtLocations(locations, environment.Trash, false, true, false, false, false);

			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
		}

	}

}
