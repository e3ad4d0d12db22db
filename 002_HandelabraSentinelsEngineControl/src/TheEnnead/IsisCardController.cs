/*
 * Controls the Isis god card. One action fires on either the Elements or the Ankh symbol and deals
 * 2 infernal damage to the target with the most cards in play. While incapacitated, at the start
 * of its turn-taker's turns it posts a message. Then every hero who is neither incapacitated nor
 * out of the game discards the top H cards of their deck.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public class IsisCardController : EnneadGodCharacterCardController
    {
        public IsisCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // A single action is registered for both symbols, and the three trigger types mark it
            // as damage plus both Ennead effects.
            AddSymbolAction(new string[] { Elements, Ankh }, () => DealDamageToMostCardsInPlay(
                this.Card,
                1,
                null,
                2,
                DamageType.Infernal
            ), new TriggerType[3]{ TriggerType.DealDamage, TriggerType.EnneadAnhkEffect, TriggerType.EnneadElementsEffect} );
        }

        protected override ITrigger AddIncapacitatedTrigger()
        {
            // Fires only at the start of this card's own turn-taker's turn.
            return this.AddStartOfTurnTrigger(tt => tt == TurnTaker, SelectTurnTakersAndDoActionResponse, TriggerType.MoveCard);
        }

        private IEnumerator SelectTurnTakersAndDoActionResponse(PhaseChangeAction p)
        {
            // The count comes from H, so with H = 3 the message reads "top 3 cards".
            IEnumerator sendMessage = SendMessage("Isis discards the top "+H+" cards of each hero deck.");
            // For each selected hero, that hero's controller is found and H cards are discarded
            // from the top of their deck, with this card's turn-taker passed as the last argument.
            IEnumerator selectTurnTakerActionCoroutine = SelectTurnTakersAndDoAction(
                DecisionMaker,
                new LinqTurnTakerCriteria(tt => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame, "heroes with cards in their deck"),
                SelectionType.DiscardFromDeck,
                tt => DiscardCardsFromTopOfDeck(
                    FindHeroTurnTakerController(tt.ToHero()),
                    H,
                    false,
                    null,
                    false,
                    this.TurnTaker
                )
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
    }
}
