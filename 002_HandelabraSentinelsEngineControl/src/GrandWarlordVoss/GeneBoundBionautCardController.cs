/*
 * Gene-bound card configured to deal 2 toxic damage to the lowest-HP hero at the end of its deck's
 * turn, and to be immune to toxic damage.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
	public class GeneBoundBionautCardController : GeneBoundCardController
	{
		
		public GeneBoundBionautCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

			DamageType = DamageType.Toxic;

            DamageAmount = 2;

			DamageLowestHero = true;

            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);

		}

	}
}
