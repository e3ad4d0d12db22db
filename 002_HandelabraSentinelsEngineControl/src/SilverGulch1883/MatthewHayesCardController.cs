/*
 * Through its base class, deals 4 projectile damage at its deck's end of turn to the lowest-HP
 * non-environment target.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.SilverGulch1883
{
	public class MatthewHayesCardController : GunmanAndTheLawCardController
	{
		
		public MatthewHayesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, (Card c) => !c.IsEnvironment, 4, 1)
		{
			SpecialStringMaker.ShowNonEnvironmentTargetWithLowestHP(1, 1);
		}
	}
}
