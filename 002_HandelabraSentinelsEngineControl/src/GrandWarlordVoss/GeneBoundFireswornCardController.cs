/*
 * Gene-bound card set up to deal 2 fire damage to the highest-HP hero at the end of its deck's
 * turn, while being immune to fire damage.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
	public class GeneBoundFireswornCardController : GeneBoundCardController
	{
		
		public GeneBoundFireswornCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

			DamageType = DamageType.Fire;

            DamageAmount = 2;

            DamageHighestHero = true;

            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
		}

	}
}
