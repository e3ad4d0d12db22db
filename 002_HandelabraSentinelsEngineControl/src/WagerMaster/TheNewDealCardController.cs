/*
 * At the end of this card's turn taker's turn, each hero target with an even HP value deals itself
 * 3 psychic damage. If that damage incapacitates a hero character, the game ends as an alternate
 * defeat. A temporary flip trigger is added just before the damage and removed just after it, so
 * only flips caused by this card's damage in that window end the game. Separately, the villain
 * character regains H HP whenever another non-character villain card flips face down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public class TheNewDealCardController : CardController
    {
        public TheNewDealCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHitPoints((Card c) => c.IsHero, () => true, null);
            base.SpecialStringMaker.ShowSpecialString(() => "If any hero is incapacitated by the damage dealt by " + base.Card.Title + ", the heroes lose the game.", () => true, null);
        }

        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DealSelfDamageResponse), TriggerType.DealDamage, null);
            // Healing applies only to non-character villain cards other than this one turning face
            // down, and the amount is H.
            base.AddTrigger<FlipCardAction>((FlipCardAction f) => f.CardToFlip.Card.IsVillain && !f.CardToFlip.Card.IsCharacter && f.CardToFlip.Card != this.Card && f.ToFaceDown, (FlipCardAction f) => this.GainHP(this.CharacterCard, this.H), TriggerType.GainHP, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
        }

        private IEnumerator DealSelfDamageResponse(PhaseChangeAction a)
        {
            // The trigger is added before the damage so it is already active when a hero character
            // flips as a result. GetIncapacitatedThisWayCriteria limits it to flips whose source
            // is damage from this card.
            ITrigger trigger = base.AddTrigger<FlipCardAction>(new Func<FlipCardAction, bool>(this.GetIncapacitatedThisWayCriteria), (FlipCardAction f) => GameOver(EndingResult.AlternateDefeat, "Damage from " + base.Card.Title + " incapacitated " + f.CardToFlip.Card.Title + ". The heroes lose the game!", true, null), TriggerType.GameOver, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
            // Parity comes from HitPoints.Value. A hero target at 12 HP deals itself 3, while one
            // at 11 is skipped.
            IEnumerator coroutine = this.DealDamageToSelf((Card c) => c.IsHero && c.HitPoints.Value.IsEven<int>(), 3, DamageType.Psychic, false, null);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Removing the trigger once the damage is done stops later hero flips from other
            // sources from ending the game.
            base.RemoveTrigger(trigger, false);
            yield break;
        }

        /// <summary>
        /// Returns true only when a hero character card flips because of a DealDamageAction whose
        /// card source is controlled by this controller.
        /// </summary>
        private bool GetIncapacitatedThisWayCriteria(FlipCardAction f)
        {
            if (f.CardToFlip.Card.IsHeroCharacterCard && f.ActionSource != null && f.ActionSource is DealDamageAction)
            {
                DealDamageAction action = f.ActionSource as DealDamageAction;
                if (action.CardSource != null && action.CardSource.CardController == this)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
