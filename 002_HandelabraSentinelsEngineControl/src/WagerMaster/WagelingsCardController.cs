/*
 * Has three triggers. At the end of its turn taker's turn it deals 1 melee damage to a hero
 * target. When damage leaves it at 0 HP or below, it flips itself. At the start of its turn
 * taker's turn, the heroes lose if villain targets in play outnumber hero targets. The
 * constructor's second special string reports the current counts of both sides.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public class WagelingsCardController : CardController
    {
        public WagelingsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowSpecialString(() => "At the start of the villain turn, if there are more villain targets than hero targets, the heroes lose the game.", () => true, null);
            // The counts are rebuilt every time the string is read, so players see the live tally
            // rather than a snapshot.
            base.SpecialStringMaker.ShowSpecialString(() => "There are " + this.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsTarget && c.IsVillain, false).Count() + " villain targets and " + this.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsHero && c.IsTarget, false).Count() + " hero targets in play.", () => true, null);
        }

        public override void AddTriggers()
        {
            // This card is the damage source, dealing 1 melee damage and aimed at hero targets, at
            // the end of its own turn taker's turn.
            base.AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, base.Card, (Card c) => c.IsHero, TargetType.All, 1, DamageType.Melee, false, false, 1, 1, null, null);
            // HitPoints is checked for null before the comparison. The trigger fires after damage,
            // so a card at 2 HP taking 3 damage drops to -1 and flips.
            base.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Target == base.Card && (base.Card.HitPoints != null && base.Card.HitPoints <= 0), new Func<DealDamageAction, IEnumerator>(this.FlipFaceDownResponse), new TriggerType[]
            {
                TriggerType.DestroyCard,
                TriggerType.FlipCard
            }, TriggerTiming.After, null, false, true, null, false, null, null);
            // Both sides are counted among targets in play at the start of the turn. For example,
            // 5 villain targets against 4 hero targets ends the game, but a 4 to 4 tie does not.
            base.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.LoseTheGameResponse), new TriggerType[]
            {
                TriggerType.GameOver
            }, (PhaseChangeAction p) => p.GameController.FindTargetsInPlay((Card c) => c.IsVillain).Count<Card>() > p.GameController.FindTargetsInPlay((Card c) => c.IsHero).Count<Card>());
        }

        /// <summary>
        /// Flips this card, reached only after the damage trigger above has seen its HP at 0 or
        /// below.
        /// </summary>
        private IEnumerator FlipFaceDownResponse(DealDamageAction action)
        {
            IEnumerator coroutine = this.FlipCard(base.Card, false, false);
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

        /// <summary>
        /// Ends the game as an alternate defeat. This is reached only when the start-of-turn check
        /// found villain targets ahead.
        /// </summary>
        private IEnumerator LoseTheGameResponse(PhaseChangeAction action)
        {
            IEnumerator coroutine = this.GameOver(EndingResult.AlternateDefeat, "There are more villain targets than hero targets. " + this.Card.Title + " causes the heroes to lose the game!", true, null);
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
