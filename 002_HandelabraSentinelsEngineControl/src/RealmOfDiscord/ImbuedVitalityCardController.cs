/*
 * Turns every ongoing and equipment card into a 6-HP target while this distortion card is in play.
 * Play first runs the distortion base, which destroys the other distortion cards, and then
 * converts the matching cards. The triggers keep later matching cards as 6-HP targets and remove
 * target status when this card leaves play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.RealmOfDiscord
{
    public class ImbuedVitalityCardController : DistortionCardController
    {
        /// <summary>
        /// Shared predicate that both makes the targets on play and removes them when this card
        /// leaves.
        /// </summary>
        private Func<Card, bool> _ongoingOrEquipment = card => card.DoKeywordsContain(new[] { "ongoing", "equipment" }, true, true);

        public ImbuedVitalityCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            var coroutine = base.Play();
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Every matching card gets an HP of 6, whatever the card is.
            coroutine = MakeTargettable(DecisionMaker, card => _ongoingOrEquipment(card), card => 6);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            Log.Debug(LogName.Game, "All ongoing and equipment cards have become targets with an HP of 6!");
            yield break;
        }

        public override void AddTriggers()
        {
            // Runs before this card leaves play, so the target status is removed while the card is
            // still in play.
            this.AddBeforeLeavesPlayAction((d) => this.RemoveTargets(_ongoingOrEquipment), TriggerType.RemoveTarget);
            this.AddMaintainTargetTriggers(c => c.IsOngoing || IsEquipment(c), 6);
        }
    }
}
