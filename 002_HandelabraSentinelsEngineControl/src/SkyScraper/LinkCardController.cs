/*
 * Base for cards played next to a target. On play, the player picks a card matching
 * NextToCriteria, and if that card leaves play, this one moves to its owner's play area.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
	public abstract class LinkCardController : CardController
	{

		// Supposed to be overridable
		protected LinqCardCriteria NextToCriteria { get; set;}


		public LinkCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// This default allows any target. Subclasses such as AggressionModulatorCardController
			// narrow it by reassigning it in their own constructors, which run after this one.
			NextToCriteria = new LinqCardCriteria(delegate (Card c) { return c.IsTarget; }, "targets");


		}

		public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
		{
			IEnumerator coroutine = base.SelectCardThisCardWillMoveNextTo(NextToCriteria, storedResults, isPutIntoPlay, decisionSources);
			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// Subclasses that override AddTriggers call base.AddTriggers to keep this rule.
		/// </summary>
		public override void AddTriggers()
		{
			/* "When the target this card is next to is destroyed, put this card into its play area."*/
			AddIfTheCardThatThisCardIsNextToLeavesPlayMoveItToTheirPlayAreaTrigger(true);
		}
	}

}
