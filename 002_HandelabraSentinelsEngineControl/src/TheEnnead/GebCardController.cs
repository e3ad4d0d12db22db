/*
 * Controls the Geb god card. Its Elements symbol action has Geb deal 2 melee damage to the
 * non-villain target with the highest HP. While incapacitated, at the start of its turn-taker's
 * turns it posts a message. It then runs MoveCardFromTopToBottom once for each active hero with a
 * non-empty deck, moving that hero's top card back into the same deck. A deck holding a single
 * card gets only a message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public class GebCardController : EnneadGodCharacterCardController
    {
        public GebCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The arguments give ranking 1 (the highest HP), 2 melee damage, and a filter that
            // excludes villains.
            AddSymbolAction(new string[] { Elements }, () => DealDamageToHighestHP(
                this.Card,
                1,
                c => !c.IsVillain,
                2,
                DamageType.Melee,
                false,
                false,
                null,
                2
            ), TriggerType.DealDamage, TriggerType.EnneadElementsEffect);

            // Shows the target the Elements action would hit, but only while the card is not
            // flipped.
            SpecialStringMaker.ShowNonVillainTargetWithHighestHP(1, 2)
                .Condition = () => !this.Card.IsFlipped;
        }

        protected override ITrigger AddIncapacitatedTrigger()
        {
            return this.AddStartOfTurnTrigger(tt => tt == TurnTaker, SelectTurnTakersAndDoActionResponse, TriggerType.MoveCard);
        }

        private IEnumerator SelectTurnTakersAndDoActionResponse(PhaseChangeAction p)
        {
            IEnumerator sendMessage = SendMessage("Geb causes each hero to put the top card of their deck on the bottom of their deck.");
            // The filter drops heroes who are incapacitated or out of the game and heroes with
            // empty decks, so MoveCardFromTopToBottom always finds a top card.
            IEnumerator selectTurnTakerActionCoroutine = SelectTurnTakersAndDoAction(
                DecisionMaker,
                new LinqTurnTakerCriteria(tt => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame && tt.Deck.Cards.Count() > 0, "heroes with cards in their deck"),
                SelectionType.MoveCardOnBottomOfDeck,
                MoveCardFromTopToBottom
            );

            if (base.UseUnityCoroutines) {
                yield return GameController.StartCoroutine(sendMessage);
                yield return GameController.StartCoroutine(selectTurnTakerActionCoroutine);
            } else {
                GameController.ExhaustCoroutine(sendMessage);
                GameController.ExhaustCoroutine(selectTurnTakerActionCoroutine);
                yield return null;
            }
        }

        private IEnumerator MoveCardFromTopToBottom(TurnTaker tt)
        {
            // With exactly 1 card, moving top to bottom would change nothing, so only a message is
            // sent.
            if (tt.Deck.Cards.Count() == 1) {
                IEnumerator sendMessage = SendMessage(tt.Name+" only has 1 card in their deck.");
                if (base.UseUnityCoroutines) {
                    yield return GameController.StartCoroutine(sendMessage);
                } else {
                    GameController.ExhaustCoroutine(sendMessage);
                    yield return null;
                }
                yield break;
            }

            // True when this card's turn-taker is a villain or the environment; it is passed as
            // MoveCard's last flag.
            bool BecomesOngoing = this.TurnTaker.IsVillain || this.TurnTaker.IsEnvironment;
            // The destination is the same deck the top card came from.
            IEnumerator moveCard = MoveCard(
                tt.Deck.TopCard,
                tt.Deck,
                true,
                false,
                false,
                true,
                BecomesOngoing
            );

            if (base.UseUnityCoroutines) {
                yield return GameController.StartCoroutine(moveCard);
            } else {
                GameController.ExhaustCoroutine(moveCard);
                yield return null;
            }
        }
    }
}
