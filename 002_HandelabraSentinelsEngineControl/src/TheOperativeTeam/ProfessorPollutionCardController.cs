/*
 * Adds two triggers to its card: damage the card deals is increased by 2 while
 * TheNaturalistCharacter is active, and it deals toxic damage to the highest-HP hero target at the
 * end of the villain turn.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheOperativeTeam
{
	public class ProfessorPollutionCardController : CardController
	{
		public ProfessorPollutionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		/// <summary>
		/// The hero check sits inside the damage criteria, so it is tested on every damage event
		/// rather than once when the triggers are added.
		/// </summary>
		public override void AddTriggers()
		{
			// Increase damage
			AddIncreaseDamageTrigger(dd => IsHeroActiveInThisGame("TheNaturalistCharacter") && dd.DamageSource.Card == this.Card, 2);

			// Deal 1 target 1 Toxic damage at the end of the villain turn
			AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.Card, (Card c) => c.IsHero, TargetType.HighestHP, 1, DamageType.Toxic, false, false, 1, 3);
		}

	}
}
