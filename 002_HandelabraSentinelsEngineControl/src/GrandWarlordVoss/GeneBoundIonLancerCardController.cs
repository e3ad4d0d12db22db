/*
 * Gene-bound card configured for 2 energy damage to the lowest-HP hero at the end of its deck's
 * turn, with immunity to energy damage.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
	public class GeneBoundIonLancerCardController : GeneBoundCardController
	{
		
		public GeneBoundIonLancerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
            DamageType = DamageType.Energy;

            DamageAmount = 2;

            DamageLowestHero = true;

            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);

        }

	}
}
