/*
 * Environment card that punishes power use and can be removed by discarding a hand. After every
 * power use, it deals H - 1 toxic damage to a character card of the power's owner. At the end of
 * its own turn, one active hero may discard their whole hand to destroy it. Both responses collect
 * their decisions into lists and read them only after the decision coroutine has completed.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.RuinsOfAtlantis
{
    public class ToxicSeaweedCardController : CardController
    {
        public ToxicSeaweedCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The criteria accepts every power use, with no check on who used it.
            Func<UsePowerAction, bool> criteria = (UsePowerAction a) => true;
            base.AddTrigger<UsePowerAction>(criteria, this.DealDamageResponse, TriggerType.DealDamage, TriggerTiming.After);
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.DiscardHandToDestroyResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard });
        }
        
        private IEnumerator DealDamageResponse(UsePowerAction usePower)
        {
            //Whenever a hero uses a power, this card deals that hero's character H - 1 toxic damage.
            List<Card> storedCharacter = new List<Card>();

            Card target = null;
            // For an innate power, the damage goes straight to the card that owns the power, with
            // no choice asked.
            if (usePower.Power.IsInnatePower)
            {
                target = usePower.Power.CardController.Card;
            }
            else
            {
                // For any other power, the owning turn taker is asked which of their character
                // cards takes the hit. The first stored card becomes the target.
                IEnumerator FindTargetCoroutine = this.FindCharacterCardToTakeDamage(usePower.Power.TurnTakerController.TurnTaker, storedCharacter, base.Card, base.H - 1, DamageType.Toxic);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(FindTargetCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(FindTargetCoroutine);
                    yield return null;
                }
                target = storedCharacter.FirstOrDefault();
            }

            // If no character card was found, no damage is dealt.
            if (target != null)
            {
                // If H is 4, the card deals 3 toxic damage; if H is 1, it deals 0.
                IEnumerator DealDamageCoroutine = base.DealDamage(base.Card, target, base.GameController.Game.H - 1, DamageType.Toxic);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(DealDamageCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(DealDamageCoroutine);
                    yield return null;
                }
            }

            yield break;
        }

        private IEnumerator DiscardHandToDestroyResponse(PhaseChangeAction phaseChange)
        {
            //One player may discard their entire hand to destroy this card.
            List<SelectTurnTakerDecision> selectHero = new List<SelectTurnTakerDecision>();
            // Only heroes that are neither incapacitated nor out of the game can be chosen.
            IEnumerator selectTurnTakerE = SelectHeroTurnTaker(this.DecisionMaker, SelectionType.DiscardHand, selectHero, true, false, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame, "active heroes"));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(selectTurnTakerE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selectTurnTakerE);
                yield return null;
            }

            // Keeps only a completed decision that actually names a hero. A declined or empty
            // choice gives null, and the card stays in play.
            TurnTaker hero = selectHero.Where((SelectTurnTakerDecision d) => d.Completed && d.SelectedTurnTaker != null).Select((SelectTurnTakerDecision d) => d.SelectedTurnTaker).FirstOrDefault();

            if (hero != null && hero.IsHero)
            {
                // The hand is discarded before the card is destroyed, so destruction happens only
                // after the cost has been paid.
                IEnumerator coroutine = this.DiscardHand(this.GameController.FindHeroTurnTakerController(hero.ToHero()));
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                IEnumerator destroyThisCard = base.DestroyCard(base.Card);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(destroyThisCard);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(destroyThisCard);
                    yield return null;
                }
            }

            yield break;
        }

    }
}
