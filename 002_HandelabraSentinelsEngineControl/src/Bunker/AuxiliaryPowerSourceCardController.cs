/*
 * Lets the hero trade this card for resources. Its power draws three cards and then destroys the
 * card. At the start of the owner's turn, the player may destroy it to gain one extra power use
 * that turn. The start-of-turn path asks a yes/no question only when the card can be destroyed;
 * otherwise it just posts a message. On a yes, it registers an after-destroyed action before
 * destroying itself, so GiveExtraPower is tied to that destruction.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
    public class AuxiliaryPowerSourceCardController : CardController
    {
        public AuxiliaryPowerSourceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyToIncreaseUsePowerResponse, new[]
            {
                TriggerType.DestroyCard,
                TriggerType.IncreasePhaseActionCount
            });
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Both enumerators are built up front, but the cards are drawn before the card
            // destroys itself.
            IEnumerator draw = DrawCards(HeroTurnTakerController, 3);
            IEnumerator destroy = DestroyCard(Card);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(draw);
                yield return GameController.StartCoroutine(destroy);
            }
            else
            {
                GameController.ExhaustCoroutine(draw);
                GameController.ExhaustCoroutine(destroy);
                yield return null;
            }
        }

        private IEnumerator DestroyToIncreaseUsePowerResponse(PhaseChangeAction phaseChange)
        {
            if (!GameController.IsCardIndestructible(Card))
            {
                // The yes/no answer comes back through this list, which is read only after the
                // decision coroutine has finished.
                List<YesNoCardDecision> storedResults = new List<YesNoCardDecision>();
                IEnumerator yesNo = MakeYesNoCardDecision(HeroTurnTakerController, SelectionType.DestroyCard, Card, null, storedResults);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(yesNo);
                }
                else
                {
                    GameController.ExhaustCoroutine(yesNo);
                    yield return null;
                }
                if (DidPlayerAnswerYes(storedResults))
                {
                    // TurnTaker is copied into a local, so the lambda below captures that value
                    // and not the property.
                    TurnTaker toWhom = TurnTaker;
                    // This is registered before DestroyCard is called, so the grant is attached to
                    // this destruction. The lambda passes true, so the flag in GiveExtraPower is
                    // set on this path.
                    AddAfterDestroyedAction((GameAction a) => GiveExtraPower(true, toWhom));
                    IEnumerator destroy = DestroyCard(Card);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(destroy);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(destroy);
                        yield return null;
                    }
                }
            }
            else
            {
                // An indestructible card skips the question entirely; the player only sees this
                // message and gets no extra power.
                IEnumerator sendMessage = SendMessage(Card.Title + " is indestructible, so it cannot be destroyed for an extra power usage.");
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(sendMessage);
                }
                else
                {
                    GameController.ExhaustCoroutine(sendMessage);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// With allowExtraPower true, adds one extra use-power phase action for toWhom this turn.
        /// With false, it yields nothing.
        /// </summary>
        private IEnumerator GiveExtraPower(bool allowExtraPower, TurnTaker toWhom)
        {
            if (allowExtraPower)
            {
                IEnumerator additional = AdditionalPhaseActionThisTurn(toWhom, Phase.UsePower, 1);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(additional);
                }
                else
                {
                    GameController.ExhaustCoroutine(additional);
                    yield return null;
                }
            }
        }
    }
}
