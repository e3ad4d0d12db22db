/*
 * Card controller whose play effect runs two steps in order: the villain character card deals H -
 * 1 infernal damage to the hero cards that match the criteria, then villain Relics gain H + 1 HP.
 */
using System;
using System.Collections;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class FallenAngelCardController : CardController
    {
        public FallenAngelCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // With H at 4, each hit is 3 damage. Each coroutine is either yielded to Unity or run
            // to completion inline, so both modes keep the damage-then-heal order.
            IEnumerator damage = DealDamage(this.CharacterCard, (Card card) => card.IsHero, this.H - 1, DamageType.Infernal);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damage);
            } 
            else
            {
                GameController.ExhaustCoroutine(damage);
            }

            Func<Card, bool> isVillainRelic = (Card card) => card.IsRelic && card.IsVillain;
            // With H at 4, villain Relics gain 5 HP, and DecisionMaker is passed as the one who
            // decides.
            IEnumerator relicHP = this.GainHP(this.DecisionMaker, isVillainRelic, this.H + 1, null, false, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(relicHP);
            }
            else
            {
                GameController.ExhaustCoroutine(relicHP);
            }
            yield break;
        }
    }
}
