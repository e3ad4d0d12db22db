using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    /// <summary>
    /// Reduction applies per damage instance, so it cancels 1-point hits entirely.
    /// </summary>
    public class CrookedCopCardController : ChairmanOperativeCardController
    {
        public CrookedCopCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //Reduce all damage dealt to (The Chairman), (The Operative), and Underboss targets each by 1.
            AddReduceDamageTrigger((Card c) => c == TheChairmanCharacterCard || c == TheOperativeCharacterCard || c.IsUnderboss, 1);
        }

    }
}
