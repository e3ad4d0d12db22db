/*
 * Card controller that passes a filter for non-environment targets and the values 3 and 2 to
 * GunmanAndTheLawCardController. It also adds a special string showing the non-environment target
 * with the lowest HP.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.SilverGulch1883
{
    public class CyrusHayesCardController : GunmanAndTheLawCardController
    {
        public CyrusHayesCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController, c => !c.IsEnvironment, 3, 2)
        {
            SpecialStringMaker.ShowNonEnvironmentTargetWithLowestHP(1, 2);
        }
    }
}
