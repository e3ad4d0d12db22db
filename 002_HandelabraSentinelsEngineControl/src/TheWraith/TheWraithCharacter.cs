/*
 * Defines card controllers for one hero deck. They cover powers that deal projectile or melee
 * damage, a one-shot, ongoing cards that add damage triggers, and three character-card variants,
 * each with one power and three incapacitated abilities chosen by index. Every coroutine is built
 * first and then either started as a Unity coroutine or exhausted inline followed by a yield of
 * null, so it runs in both modes. The classes share no state. They work together only through the
 * engine, for example when the projectile bonus trigger raises the damage dealt by the projectile
 * powers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheWraith
{
	public class ThrowingKnivesCardController : CardController
	{
		public ThrowingKnivesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// The character deals 1 projectile damage to each of up to 3 selected targets, and the
			// required count is 0. With MicroTargetingComputer in play, each hit becomes 1 + 2 =
			// 3.
			IEnumerator dealDamageE = base.SelectTargetsAndDealDamage(base.CharacterCard, 1, DamageType.Projectile, 3, false, new int?(0), false, false, false, null, null, null, null, null, false, null, null, null);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(dealDamageE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(dealDamageE);
				yield return null;
			}
			yield break;
		}
	}
	public class RazorOrdnanceCardController : CardController
	{
		public RazorOrdnanceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// One selected target takes 3 projectile damage from the character, or 3 + 2 = 5 while
			// MicroTargetingComputer is in play.
			IEnumerator dealDamageE = base.SelectTargetAndDealDamage(base.CharacterCard, 3, DamageType.Projectile, false, false, null, null, null, false, false, null, null, false, null, null);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(dealDamageE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(dealDamageE);
				yield return null;
			}
			yield break;
		}
	}
	
	public class ThroatJabCardController : CardController
	{
		public ThroatJabCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// The target takes 2 melee damage. The lambda passes each resulting damage action to
			// the inherited response, so that response sees the target that was actually hit.
			IEnumerator destroy = base.SelectTargetAndDealDamage(base.CharacterCard, 2, DamageType.Melee, false, false, null, null, null, false, false, null, (DealDamageAction dd) => this.TargetsDealtDamageCannotDealDamageUntilTheStartOfNextTurnResponse(dd), false, null, null);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(destroy);
			}
			else
			{
				base.GameController.ExhaustCoroutine(destroy);
				yield return null;
			}
			yield break;
		}
	}
	public class CombatStanceCardController : CardController
	{
		public CombatStanceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
		public override void AddTriggers()
		{
			// Fires whenever the character card is dealt damage. The counter is 2 melee, and both
			// the source and target providers resolve to the character card.
			base.AddCounterDamageTrigger((DealDamageAction dd) => dd.Target == this.CharacterCard, () => this.CharacterCard, () => this.CharacterCard, true, 2, DamageType.Melee, null, true, null);
		}
	}
	public class MicroTargetingComputerCardController : CardController
	{
		public MicroTargetingComputerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
		public override void AddTriggers()
		{
			// IsSameCard compares the damage source with the character card, and only Projectile
			// damage qualifies. The bonus is +2 per instance.
			base.AddIncreaseDamageTrigger((DealDamageAction dealDamage) => (dealDamage.DamageSource.IsSameCard(this.CharacterCard) && dealDamage.DamageType == DamageType.Projectile), 2, null, null);
		}
	}
	public class MegaComputerCardController : CardController
	{
		public MegaComputerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			// Any damage whose source is an environment card is reduced by 1, and no target filter
			// is applied.
			base.AddReduceDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsEnvironmentCard, 1, null, null);
		}
	}

	public class InfraredEyepieceCardController : CardController
	{
		public InfraredEyepieceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
		public override IEnumerator UsePower(int index = 0)
		{
			List<TurnTakerController> storedResults = new List<TurnTakerController>();
			// Only villain turn takers that are not incapacitated or out of the game can be
			// chosen. The choice goes into storedResults.
			IEnumerator e = this.FindVillainTurnTakerController(base.DecisionMaker, SelectionType.RevealCardsFromDeck, storedResults, (TurnTaker tt) => !tt.IsIncapacitatedOrOutOfGame);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(e);
			}
			else
			{
				base.GameController.ExhaustCoroutine(e);
				yield return null;
			}
			TurnTakerController villain = base.GetSelectedTurnTakerController(storedResults);
			// If no villain was chosen, the reveal and cleanup are skipped, but the draw still
			// happens.
			if (villain != null)
			{
				// Reveals two cards from the villain deck, and the helper puts one on top and one
				// on the bottom.
				e = base.RevealTwoCardsFromTopOfDeck_PutOnTopAndOnBottom(base.HeroTurnTakerController, villain.TurnTaker.Deck);
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(e);
				}
				else
				{
					base.GameController.ExhaustCoroutine(e);
					yield return null;
				}
			}
			e = base.DrawCard(null, false, null, true);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(e);
			}
			else
			{
				base.GameController.ExhaustCoroutine(e);
				yield return null;
			}
			if (villain != null)
			{
				// Any cards still in the villain's revealed area go back to that villain's deck,
				// so nothing stays stranded after the power ends.
				IEnumerator cleanup = base.CleanupCardsAtLocations(new List<Location>
				{
					villain.TurnTaker.Revealed
				}, villain.TurnTaker.Deck, false, true, false, false, false, true);
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(cleanup);
				}
				else
				{
					base.GameController.ExhaustCoroutine(cleanup);
					yield return null;
				}
			}
			yield break;
		}
	}

	public class UtilityBeltCardController : CardController
	{
		public UtilityBeltCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
		public override void AddTriggers()
		{
			// Grants 1 extra action in the UsePower phase on each of this hero's own turns while
			// the card stays in play.
			base.AddAdditionalPhaseActionTrigger((TurnTaker tt) => tt == this.TurnTaker, Phase.UsePower, 1);
		}
		public override IEnumerator Play()
		{
			// On entry, this adds the same extra power action right away, so it also counts in the
			// turn when the card is played.
			IEnumerator additionalE = this.AddAdditionalPhaseActionPlay(Phase.UsePower, 1);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(additionalE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(additionalE);
				yield return null;
			}
			yield break;
		}
		/// <summary>
		/// Returning false marks Play as having no active effect beyond the phase bookkeeping.
		/// </summary>
		public override bool DoesHaveActivePlayMethod
		{
			get
			{
				return false;
			}
		}
	}

	public class StunBoltCardController : CardController
	{
		public StunBoltCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// The target takes 1 projectile damage. Each damage action that results is passed to
			// the response that reduces that target's damage by 1 until the start of this hero's
			// next turn.
			IEnumerator dealDamageE = base.SelectTargetAndDealDamage(base.CharacterCard, 1, DamageType.Projectile, false, false, null, null, null, false, false, null, (DealDamageAction dd) => this.ReduceDamageDealtByThatTargetBy1UntilTheStartOfYourNextTurnResponse(dd), true, null, null);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(dealDamageE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(dealDamageE);
				yield return null;
			}
			yield break;
		}
	}

	public class RookCityWraithCharacterCardController : HeroCharacterCardController
	{
		public RookCityWraithCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		/// <summary>
		/// An index outside 0–2 matches no case, so the method only reaches the final yield.
		/// </summary>
		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			switch (index)
			{
				case 0:
					{
						// Only equipment in a hero-owned trash that the engine reports as playable
						// right now passes this filter, so unplayable cards never show up in the
						// choice.
						Func<Card, bool> playableEquipment = (Card c) => this.IsEquipment(c) && c.IsInTrash && c.Location.IsHero && base.GameController.CanPlayCard(base.GameController.FindCardController(c), true, null, false, true) == CanPlayCardResult.CanPlay;
						if (base.GameController.FindCardsWhere(playableEquipment, true).Count<Card>() > 0)
						{
							List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
							IEnumerator selectE = base.SelectCard(base.HeroTurnTakerController, SelectionType.PutIntoPlay, new LinqCardCriteria(playableEquipment, "playable equipment cards in any hero's trash", false, false, null, null), storedResults, false, null);
							if (base.UseUnityCoroutines)
							{
								yield return base.GameController.StartCoroutine(selectE);
							}
							else
							{
								base.GameController.ExhaustCoroutine(selectE);
								yield return null;
							}
							// Only a completed decision counts. A declined or unfinished selection
							// leaves card null and skips the play.
							Card card = storedResults.Where((SelectCardDecision d) => d.Completed).Select((SelectCardDecision d) => d.SelectedCard).FirstOrDefault<Card>();
							if (card != null && card.Owner.IsHero)
							{
								// The card is played through its owner's controller, so it enters
								// play under the correct hero even when it came from another
								// player's trash.
								HeroTurnTakerController owner = base.GameController.FindHeroTurnTakerController(card.Owner.ToHero());
								IEnumerator playE = base.GameController.PlayCard(owner, card, true, null, false, null, null, false, null, null, null, false, false, true, this.GetCardSource(null));
								if (base.UseUnityCoroutines)
								{
									yield return base.GameController.StartCoroutine(playE);
								}
								else
								{
									base.GameController.ExhaustCoroutine(playE);
									yield return null;
								}
							}
						}
						else
						{
							// Without matching cards, a high-priority message goes to players and
							// the same text goes to the debug log.
							IEnumerator messageE = base.GameController.SendMessageAction("There are no playable equipment cards in any hero's trash.", Priority.High, this.GetCardSource(null), null, false);
							if (base.UseUnityCoroutines)
							{
								yield return base.GameController.StartCoroutine(messageE);
							}
							else
							{
								base.GameController.ExhaustCoroutine(messageE);
								yield return null;
							}
							Log.Debug("There are no playable equipment cards in any hero's trash.");
						}
						break;
					}
				case 1:
					{
						// Restores 2 HP to one chosen hero character card.
						IEnumerator selectHeroE = base.SelectAndGainHP(base.HeroTurnTakerController, 2, false, (Card card) => card.IsHeroCharacterCard, 1, null, false);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(selectHeroE);
						}
						else
						{
							base.GameController.ExhaustCoroutine(selectHeroE);
							yield return null;
						}
						break;
					}
				case 2:
					{
						// Destroys one chosen environment card.
						IEnumerator destroy = base.SelectAndDestroyCard(base.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment", true, false, null, null), false, null);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(destroy);
						}
						else
						{
							base.GameController.ExhaustCoroutine(destroy);
							yield return null;
						}
						break;
					}
			}
			yield return null;
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// Reveals the top card of the environment deck. The helper then either plays or
			// discards it, and this hero's TurnTaker is passed as the final argument.
			IEnumerator e = base.RevealCard_PlayItOrDiscardIt(base.GameController.FindEnvironmentTurnTakerController().TurnTaker.Deck, false, false, null, null, false, base.TurnTaker);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(e);
			}
			else
			{
				base.GameController.ExhaustCoroutine(e);
				yield return null;
			}
			yield return null;
		}
	}

	public class TheWraithCharacterCardController : HeroCharacterCardController
	{
		public TheWraithCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			switch (index)
			{
				case 0:
					{
						// Lets one chosen hero play a card.
						IEnumerator playCardE = this.SelectHeroToPlayCard(base.HeroTurnTakerController, false, true, false, null, null, null, false, true);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(playCardE);
						}
						else
						{
							base.GameController.ExhaustCoroutine(playCardE);
							yield return null;
						}
						break;
					}
				case 1:
					{
						IEnumerator switchE = base.SelectAndGainHP(base.HeroTurnTakerController, 2, false, (Card card) => card.IsHeroCharacterCard, 1, null, false);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(switchE);
						}
						else
						{
							base.GameController.ExhaustCoroutine(switchE);
							yield return null;
						}
						break;
					}
				case 2:
					{
						// Destroys one chosen ongoing card.
						IEnumerator destroyE = base.SelectAndDestroyCard(base.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing", true, false, null, null), false, null);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(destroyE);
						}
						else
						{
							base.GameController.ExhaustCoroutine(destroyE);
							yield return null;
						}
						break;
					}
			}
			yield return null;
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// Reduces the next damage dealt to this character card by 2. The effect has one use,
			// so it ends after the first reduction or when this card is destroyed, whichever comes
			// first.
			ReduceDamageStatusEffect reduceDamageStatusEffect = new ReduceDamageStatusEffect(2)
			{
				TargetCriteria = 
				{
					IsSpecificCard = this.Card
				},
				NumberOfUses = new int?(1),
				CardDestroyedExpiryCriteria = 
				{
					Card = this.Card
				}
			};
			IEnumerator applyE = base.AddStatusEffect(reduceDamageStatusEffect, true);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(applyE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(applyE);
				yield return null;
			}
			yield return null;
		}
	}

	public class TheWraithFreedomSixCharacterCardController : HeroCharacterCardController
	{
		public TheWraithFreedomSixCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			switch (index)
			{
				case 0:
					{
						// Lets one chosen hero draw a card.
						IEnumerator drawCardE = base.SelectHeroToDrawCard(base.HeroTurnTakerController, false, true, false, null, null, null);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(drawCardE);
						}
						else
						{
							base.GameController.ExhaustCoroutine(drawCardE);
							yield return null;
						}
						break;
					}
				case 1:
					{
						IEnumerator destroy = base.SelectAndDestroyCard(base.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment", true, false, null, null), false, null);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(destroy);
						}
						else
						{
							base.GameController.ExhaustCoroutine(destroy);
							yield return null;
						}
						break;
					}
				case 2:
					{
						List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
						// Only ongoing cards already in play can be chosen.
						IEnumerator selectCard = base.SelectCard(base.HeroTurnTakerController, SelectionType.MoveCardOnDeck, new LinqCardCriteria((Card c) => c.IsOngoing && c.IsInPlay, "ongoing cards in play", false, false, null, null), storedResults, false, null);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(selectCard);
						}
						else
						{
							base.GameController.ExhaustCoroutine(selectCard);
							yield return null;
						}
						Card card = storedResults.Where((SelectCardDecision d) => d.Completed).Select((SelectCardDecision d) => d.SelectedCard).FirstOrDefault<Card>();
						if (card != null)
						{
							// The card goes to its owner's deck, not to the deck of the hero using
							// the ability.
							IEnumerator moveE = base.MoveCard(card, card.Owner.Deck, false, false, false, true, false, null, null, null, false, false, false);
							if (base.UseUnityCoroutines)
							{
								yield return base.GameController.StartCoroutine(moveE);
							}
							else
							{
								base.GameController.ExhaustCoroutine(moveE);
								yield return null;
							}
						}
						break;
					}
			}
			yield return null;
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// Here the source is this.Card, not base.CharacterCard. The numbers give 1 melee
			// damage to each of up to 2 targets, with 0 required.
			IEnumerator dealDamageE = base.SelectTargetsAndDealDamage(this.Card, 1, DamageType.Melee, 2, false, new int?(0), false, false, false, null, null, null, null, null, false, null, null, null);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(dealDamageE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(dealDamageE);
				yield return null;
			}
			yield break;
		}
	}
}
