/*
 * When played, each player is asked to destroy their ongoing or equipment cards, or a message is
 * sent if no hero has any in play. Then each hero character whose owner still has such a card in
 * play deals itself 3 sonic damage. The card destroys itself at the end of its owner's turn.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine;


namespace Handelabra.Sentinels.Engine.Controller.RealmOfDiscord
{
    public class SpinningVortexCardController : CardController
    {
        public SpinningVortexCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // This check covers only hero cards that are in play and have game text. If there are
            // none, the message branch replaces the destroy step.
            if (this.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsHero && (c.IsOngoing || this.IsEquipment(c)), false).Count<Card>() > 0)
            {
                IEnumerator coroutine = this.EachPlayerDestroysTheirCards(new LinqTurnTakerCriteria((TurnTaker tt) => true, "players with ongoing or equipment cards in play"), new LinqCardCriteria((Card c) => c.IsOngoing || this.IsEquipment(c), () => "ongoing or equipment", true, false, null, null), null, new int?(0), new int?(0), null);
                // Under Unity the coroutine is yielded to the game controller's scheduler.
                // Otherwise it is run to completion at once and a single null is yielded, so the
                // steps finish in order either way.
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            else
            {
                IEnumerator coroutine = this.SendMessage("There are no heroes with ongoing or equipment cards in play.", Priority.Low, null, true);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            // This runs after the destruction step, so only heroes whose owners kept an ongoing or
            // equipment card in play take the 3 damage. A hero who destroyed all of them is
            // spared.
            IEnumerator selfDamageCoroutine = base.DealDamageToSelf((Card hero) => hero.IsHeroCharacterCard && hero.Owner.HasCardsWhere((Card c) => c.IsInPlayAndHasGameText && (c.IsOngoing || this.IsEquipment(c))), 3, DamageType.Sonic, false, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(selfDamageCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selfDamageCoroutine);
                yield return null;
            }
            yield break;
        }

        public override void AddTriggers()
        {
            // Only the owner's turn matches, so the end of any other turn leaves the card in play.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => this.DestroyCard(base.Card, false, null, null, null, null, null, null), TriggerType.DestroyCard, null);
        }
    }
}
