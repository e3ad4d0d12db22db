/*
 * When a condition card is flipped face down, the villain character card deals 2 fire damage to
 * the hero target with the highest HP. The trigger fires after the flip completes, and its
 * response runs one damage coroutine.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public class ABurningSenseOfFailureCardController : CardController
    {
        public ABurningSenseOfFailureCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Shows players which hero target is currently highest, the same target the damage
            // response will pick.
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            // Only flips that end face down count, so flipping a condition face up, or flipping a
            // card without the condition keyword, does nothing.
            Func<FlipCardAction, bool> canTrigger = (FlipCardAction f) => f.ToFaceDown && f.CardToFlip.Card.DoKeywordsContain("condition", false, true);
            base.AddTrigger<FlipCardAction>(canTrigger, (FlipCardAction action) => this.DealDamageResponse(action), new TriggerType[]
            {
                TriggerType.FlipCard,
                TriggerType.DealDamage
            }, TriggerTiming.After, null, false, true, null, false, null, null);
        }

        private IEnumerator DealDamageResponse(FlipCardAction action)
        {
            // This hits one hero target, chosen as the one with the highest HP, for 2 fire damage,
            // with this turn taker's character card as the source.
            IEnumerator coroutine = this.DealDamageToHighestHP(base.CharacterCard,
                                                               1,
                                                               (Card c) => c.IsHero,
                                                               2,
                                                               DamageType.Fire,
                                                               false, false, null, 1);
            // In Unity mode the step yields to the game controller's scheduler. Otherwise the
            // coroutine runs to completion at once, and a single null is still yielded so the
            // caller gets a step.
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
