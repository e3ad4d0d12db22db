using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
	public class ImmutusCardController : CardController
	{
		public ImmutusCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			//"When a target other than Immutus is dealt damage, redirect that damage to Immutus."
			AddRedirectDamageTrigger((DealDamageAction dd) => dd.Target != Card, () => Card);
		}
	}
}
