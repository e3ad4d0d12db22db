/*
 * Controls the Tefnut god card. Its Elements symbol action has Tefnut deal 2 melee damage to the
 * hero target with the lowest HP. The unflipped side's special string shows that target. While
 * incapacitated, at the start of its turn-taker's turns it posts a message and then makes each
 * player discard 1 card.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public class TefnutCardController : EnneadGodCharacterCardController
    {
        public TefnutCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The arguments give ranking 1 (the lowest HP), a hero-only filter and 2 melee damage.
            AddSymbolAction(new string[] { Elements }, () => DealDamageToLowestHP(
                this.Card,
                1,
                c => c.IsHero,
                2,
                DamageType.Melee
            ), TriggerType.DealDamage, TriggerType.EnneadElementsEffect);
            // Shows the Elements target only while the card is not flipped.
            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1)
                .Condition = () => !Card.IsFlipped;
        }

        protected override ITrigger AddIncapacitatedTrigger()
        {
            // Fires only at the start of this card's own turn-taker's turn.
            return this.AddStartOfTurnTrigger(tt => tt == TurnTaker, EachPlayerDiscardsCardsResponse, TriggerType.DiscardCard);
        }

        private IEnumerator EachPlayerDiscardsCardsResponse(PhaseChangeAction p)
        {
            IEnumerator sendMessage = SendMessage("Tefnut causes each player to discard 1 card.");
            // Each player discards exactly 1 card, because the minimum and maximum are both 1.
            IEnumerator discardAction = EachPlayerDiscardsCards(1, 1);
            if (base.UseUnityCoroutines) {
                yield return GameController.StartCoroutine(sendMessage);
                yield return GameController.StartCoroutine(discardAction);
            } else {
                GameController.ExhaustCoroutine(sendMessage);
                GameController.ExhaustCoroutine(discardAction);
                yield return null;
            }
        }
    }
}
