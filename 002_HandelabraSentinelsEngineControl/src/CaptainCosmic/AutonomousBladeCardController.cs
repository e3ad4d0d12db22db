/*
 * A construct placed next to a hero target. The first time each turn that target deals damage,
 * this card deals 2 energy damage to a selected target. A per-turn card property gates both the
 * trigger and the status text.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
	public class AutonomousBladeCardController : ConstructCardController
	{
		/// <summary>
		/// The status text, the trigger and the response each pass this same text as a literal, so
		/// all of them must keep the same spelling for the once-per-turn gate to hold.
		/// </summary>
		private const string FirstTimeDealtDamage = "FirstTimeDealtDamage";

		public AutonomousBladeCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController, new LinqCardCriteria((Card c) => c.IsHero && c.IsTarget && !c.IsIncapacitatedOrOutOfGame, "hero targets", false))
		{
			SpecialStringMaker.ShowIfElseSpecialString(delegate
			{
				return !HasBeenSetToTrueThisTurn("FirstTimeDealtDamage");
			}, () => Card.Title + " has not yet taken effect this turn.", () => Card.Title + " has already taken effect this turn.").Condition = delegate
			{
				// The status line is shown only while this card is in play with game text and
				// attached to a card.
				return Card.IsInPlayAndHasGameText && GetCardThisCardIsNextTo() != null;
			};
		}

		public override void AddTriggers()
		{
			// DidDealDamage must be true, so a hit from the attached card that dealt no damage
			// does not use up the turn's effect.
			AddTrigger((DealDamageAction dd) => dd.DidDealDamage && dd.DamageSource.IsSameCard(GetCardThisCardIsNextTo()) && !HasBeenSetToTrueThisTurn("FirstTimeDealtDamage"), DealMoreDamageResponse, TriggerType.DealDamage, TriggerTiming.After);
			AddIfTheCardThatThisCardIsNextToLeavesPlayMoveItToTheirPlayAreaTrigger(true);
		}

		private IEnumerator DealMoreDamageResponse(DealDamageAction dd)
		{
			// The property is set before the damage, so the trigger condition is already false for
			// any later hit this turn.
			SetCardPropertyToTrueIfRealAction("FirstTimeDealtDamage");
			IEnumerator coroutine = SelectTargetAndDealDamage(Card, 2, DamageType.Energy, false, false);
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
