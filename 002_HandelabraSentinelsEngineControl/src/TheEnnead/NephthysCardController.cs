/*
 * Controls the Nephthys god card, which has two symbol actions. Elements has Nephthys deal 1 fire
 * damage to each hero target. Ankh has each villain target regain 1 HP. While incapacitated, at
 * the start of its turn-taker's turns it posts a message and then repeats the Ankh healing.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public class NephthysCardController : EnneadGodCharacterCardController
    {
        public NephthysCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The filter is c.IsHero, so every hero card that can take damage is hit for 1.
            AddSymbolAction(new string[] { Elements }, () => DealDamage(
                this.Card,
                c => c.IsHero,
                1,
                DamageType.Fire
            ), TriggerType.DealDamage, TriggerType.EnneadElementsEffect);

            // Gains are made through DecisionMaker, and each villain target regains 1.
            AddSymbolAction(new string[] { Ankh }, () => GainHP(
                this.DecisionMaker,
                c => c.IsVillain,
                1
            ), TriggerType.GainHP, TriggerType.EnneadAnhkEffect);
        }

        protected override ITrigger AddIncapacitatedTrigger()
        {
            // Fires only at the start of this card's own turn-taker's turn.
            return this.AddStartOfTurnTrigger(tt => tt == TurnTaker, GainHPResponse, TriggerType.GainHP);
        }

        private IEnumerator GainHPResponse(PhaseChangeAction p)
        {
            // Makes the same GainHP call as the Ankh action, with the message sent before it.
            IEnumerator sendMessage = SendMessage("Nephthys causes each villain target to regain 1 HP.");
            IEnumerator gainHPCoroutine = GainHP(
                this.DecisionMaker,
                c => c.IsVillain,
                1
            );
            if (base.UseUnityCoroutines) {
                yield return GameController.StartCoroutine(sendMessage);
                yield return GameController.StartCoroutine(gainHPCoroutine);
            } else {
                GameController.ExhaustCoroutine(sendMessage);
                GameController.ExhaustCoroutine(gainHPCoroutine);
                yield return null;
            }
        }
    }
}
