/*
 * Base controller for the Sentinels hero character cards. Just before a card flips from its front
 * side, it stops being a target and drops its triggers. The Adamant character controllers build
 * their powers on top of this behavior.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
    public class SentinelHeroCharacterCardController : HeroCharacterCardController
    {
        public SentinelHeroCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

		public override IEnumerator BeforeFlipCardImmediateResponse(FlipCardAction flip)
		{
           
            // Before flipping, remove from play as a target. (Necessary so that hero team doesn't target them when checking hp.)
            if (!this.CardWithoutReplacements.IsFlipped)
            {
                var removeTargetAction = new RemoveTargetAction(GameController, this.CardWithoutReplacements);
                var removeTarget = DoAction(removeTargetAction);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(removeTarget);
                }
                else
                {
                    GameController.ExhaustCoroutine(removeTarget);
                    yield return null;
                }

                // Triggers are removed only after the target removal finishes, so the card is no
                // longer a target when its triggers go.
                RemoveAllTriggers(true, true, true, false, false);
            }
		}
    }
}
