/*
 * At the end of its owner's turn, compares in-play attractions with active characters that have at
 * least 5 HP. When attractions outnumber them, the lowest-HP target deals itself 5 infernal
 * damage. If that destroys the target, it is removed from the game when possible, and so is its
 * whole turn taker once all its real character cards are gone. This card then removes itself from
 * the game. Every later step reads DidDestroyTarget and the destroy action from the stored damage
 * result.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.MMFFCC
{
	public class GoneWithoutATraceCardController : CardController
	{
		public GoneWithoutATraceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
            SpecialStringMaker.ShowNumberOfCards(new LinqCardCriteria((Card c) => c.IsAttraction && c.IsInPlay, "attraction", true, false, "card in play", "cards in play"));
            SpecialStringMaker.ShowNumberOfCards(new LinqCardCriteria((Card c) => c.IsCharacter && c.HitPoints.HasValue && c.HitPoints.Value >= 5 && c.IsInPlayAndHasGameText, "character", true, false, "card with 5 or more HP", "cards with 5 or more HP"));
		}
		
		public override void AddTriggers()
		{
			base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, new Func<PhaseChangeAction, IEnumerator>(DealDamageResponse), TriggerType.DealDamage, null);
		}
		
		private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
			int numAttractions = this.FindCardsWhere(c => c.IsAttraction && c.IsInPlayAndHasGameText).Count();
			// Characters count only while active, in play with game text and at 5 HP or more.
			// Example: 3 attractions against 2 such characters fires the effect, while 2 against 2
			// does not.
			int numCharacters = this.FindCardsWhere(c => c.IsCharacter && c.IsActive && c.HitPoints.HasValue && c.HitPoints.Value >= 5 && c.IsInPlayAndHasGameText).Count();

			Log.Debug("There are " + numAttractions + " attractions in play, and " + numCharacters + " character with 5 or more HP.");
            if (numAttractions > numCharacters) {
				List<Card> storedResultsLowestTarget = new List<Card>();
				// Any target qualifies, whether hero, villain or environment, and exactly one is
				// picked.
				IEnumerator coroutine = base.FindTargetWithLowestHitPoints(1, (Card c) => c.IsTarget, storedResultsLowestTarget, null, false, null);
	            if (base.UseUnityCoroutines) {
	                yield return base.GameController.StartCoroutine(coroutine);
	            } else {
	                base.GameController.ExhaustCoroutine(coroutine);
	                yield return null;
	            }
		
				if (storedResultsLowestTarget.FirstOrDefault<Card>() != null) {
					Card lowestTarget = storedResultsLowestTarget.FirstOrDefault<Card>();

					List<DealDamageAction> storedResultsDamage = new List<DealDamageAction>();
					// The chosen target is both the source and the recipient of the 5 damage, and
					// the result is stored for the checks below.
					coroutine = base.DealDamageToSelf((Card c) => c == lowestTarget, 5, DamageType.Infernal, false, storedResultsDamage);
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}

					if (storedResultsDamage.FirstOrDefault<DealDamageAction>().Target != null && storedResultsDamage.FirstOrDefault<DealDamageAction>().DidDestroyTarget)
					{
						// The destroy action recorded on the damage supplies the controller of the
						// destroyed card.
						CardController destroyedTarget = storedResultsDamage.FirstOrDefault<DealDamageAction>().DestroyCardAction.CardToDestroy;

						bool canBeMoved = destroyedTarget.CanBeMovedOutOfGame;

						if (canBeMoved)
						{
							// All three coroutines are built first and then run in order: cancel,
							// move to the owner's out-of-game zone, then announce. If the target
							// cannot be moved out of game, none of this runs and its destruction
							// is left as it is.
							IEnumerator cancelCoroutine = base.CancelAction(storedResultsDamage.FirstOrDefault<DealDamageAction>(), false, true);

							IEnumerator moveOutOfGameCoroutine = base.MoveCard(destroyedTarget.Card, destroyedTarget.TurnTaker.OutOfGame, false, false, false, true, false, null, null, null, false, false, false);

							IEnumerator messageCoroutine = base.SendMessage(Card.Title + " removes " + destroyedTarget.Card.Title + " from the game!", Priority.Medium, new Card[] { destroyedTarget.Card }, true);


							if (base.UseUnityCoroutines)
							{
								yield return base.GameController.StartCoroutine(cancelCoroutine);
								yield return base.GameController.StartCoroutine(moveOutOfGameCoroutine);
								yield return base.GameController.StartCoroutine(messageCoroutine);
							}
							else
							{
								base.GameController.ExhaustCoroutine(cancelCoroutine);
								base.GameController.ExhaustCoroutine(moveOutOfGameCoroutine);
								base.GameController.ExhaustCoroutine(messageCoroutine);

								yield return null;
							}

							// The whole turn taker is removed only for a hero character card or
							// villain team card whose owner has every real character card out of
							// game. An owner with another real character card still in the game
							// keeps its cards.
							bool allOfTurnTakerGone = (destroyedTarget.Card.IsHeroCharacterCard || destroyedTarget.Card.IsVillainTeam) && destroyedTarget.Card.Owner.CharacterCards.Where(c => c.IsRealCard).All(c => c.IsOutOfGame);

							if (allOfTurnTakerGone)
							{
								coroutine = RemoveAllCardsFromGame(FindTurnTakerController(destroyedTarget.TurnTaker), TurnTakerController, true);
								if (base.UseUnityCoroutines)
								{
									yield return base.GameController.StartCoroutine(coroutine);
								}
								else
								{
									base.GameController.ExhaustCoroutine(coroutine);
									yield return null;
								}
							}
						}

						// This card leaves the game after any destruction by its damage, whether
						// or not the target itself could be moved out of game.
						coroutine = MoveCard(Card, TurnTaker.OutOfGame, false, false, false, true, false, null, null, null, false, false, false);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(coroutine);
						}
						else
						{
							base.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
					}
				}
            }
            yield break;
        }
		
	}
}
