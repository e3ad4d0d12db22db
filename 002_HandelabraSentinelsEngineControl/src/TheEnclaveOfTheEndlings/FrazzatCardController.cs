/*
 * At the end of its own turn, deals 3 energy damage to the non-environment target ranked second by
 * lowest HP, the same target the constructor's shown string lists. When destroyed, it plays the
 * top card of the environment deck.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
	public class FrazzatCardController : CardController
	{
		public FrazzatCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowNonEnvironmentTargetWithLowestHP(2, 1);
		}

		public override void AddTriggers()
		{
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => DealDamageToLowestHP(base.Card, 2, (Card c) => !c.IsEnvironment, 3, DamageType.Energy), TriggerType.DealDamage);
			base.AddWhenDestroyedTrigger(PlayTheTopCardOfTheEnvironmentDeckWithMessageResponse, TriggerType.PlayCard);
		}
	}
}
