using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.SilverGulch1883
{
    /// <summary>
    /// Adds nothing of its own; all behaviour comes from GunmanAndTheLawCardController.
    /// </summary>
    public class TylerHayesCardController : GunmanAndTheLawCardController
    {
        /// <summary>
        /// No number of targets: shoots every non-environment target for 2 projectile.
        /// </summary>
        public TylerHayesCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController, c => !c.IsEnvironment, 2, null)
        {
        }
    }
}
