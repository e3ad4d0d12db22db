using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.SilverGulch1883
{
    /// <summary>
    /// Adds nothing of its own; all behaviour comes from GunmanAndTheLawCardController.
    /// </summary>
    public class TylerHayesCardController : GunmanAndTheLawCardController
    {
    }
}
