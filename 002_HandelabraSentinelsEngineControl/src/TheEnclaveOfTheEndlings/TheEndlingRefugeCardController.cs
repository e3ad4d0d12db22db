/*
 * At the start of its own turn, destroys this card when at least H environment cards are in play.
 * At the end of each of its turns, plays the top card of the environment deck.
 */
using System;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
	public class TheEndlingRefugeCardController : CardController
	{
		public TheEndlingRefugeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			// Counts in-play environment cards belonging to this turn taker, this card included;
			// with H of 4, a fourth such card triggers the destroy.
			this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.DestroyThisCardResponse, TriggerType.DestroyCard, (PhaseChangeAction p) => base.TurnTaker.GetCardsWhere((Card c) => c.IsEnvironment && c.IsInPlay).Count<Card>() >= this.H);

			//"At the end of the turn, play the top card of the environment deck."
			base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, this.PlayTheTopCardOfTheEnvironmentDeckWithMessageResponse, TriggerType.PlayCard);
		}
	}
}
