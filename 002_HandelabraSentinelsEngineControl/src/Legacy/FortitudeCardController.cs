/*
 * Reduces damage dealt to this hero's character card by 1 through one trigger; other targets fail
 * the filter and are unaffected.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
	public class FortitudeCardController : CardController
	{
		public FortitudeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			AddReduceDamageTrigger((Card c) => c == CharacterCard, 1);
		}
	}
}
