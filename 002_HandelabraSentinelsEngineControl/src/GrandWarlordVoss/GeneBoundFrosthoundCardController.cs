/*
 * Gene-bound card that deals 2 cold damage to every hero at the end of its deck's turn and is
 * immune to cold damage.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
	public class GeneBoundFrosthoundCardController : GeneBoundCardController
	{
		
		public GeneBoundFrosthoundCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

			DamageType = DamageType.Cold;

            DamageAmount = 2;

            DamageAllHeroes = true;
		}

	}
}
