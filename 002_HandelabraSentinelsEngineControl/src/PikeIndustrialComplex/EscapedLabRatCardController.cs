using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.PikeIndustrialComplex
{
    /// <summary>
    /// Rat that hits the weakest non-environment target at the end of the environment turn.
    /// </summary>
    public class EscapedLabRatCardController : CardController
    {
        public EscapedLabRatCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The display shows the one lowest-HP non-environment target, matching the damage
            // trigger below.
            SpecialStringMaker.ShowNonEnvironmentTargetWithLowestHP(1, 1);
        }

        /// <summary>
        /// Playing this card has no immediate effect. All its behaviour comes from its triggers.
        /// </summary>
        public override IEnumerator Play()
        { 
            yield return null;
        }

        public override void AddTriggers()
        {
            //At the end of the environment turn, this card deals 1 melee damage to the non-environment target with the lowest HP.
            AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => !c.IsEnvironment, TargetType.LowestHP, 1, DamageType.Melee, false, false, 1, 1, null, null);
        }
    }
}
