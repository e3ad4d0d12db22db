/*
 * Runs a hero character card's incapacitated abilities and its power. Each ability index starts
 * one selection coroutine: a hero plays a card, uses a power, or draws a card. The draw is wrapped
 * in a temporary cancel-action trigger that is removed once the draw is done. The power offers two
 * functions, moving an environment card in play to the bottom of its deck or letting one player
 * play a card, and the decision maker picks one. Every coroutine takes the same branch: started
 * and yielded under Unity, or exhausted synchronously and then followed by a null yield.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
    public class FreedomFiveLegacyCharacterCardController:HeroCharacterCardController
    {
        public FreedomFiveLegacyCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            // Indices other than 0, 1 and 2 match no case, so nothing happens before the yield
            // break.
            switch (index)
            {
                case 0:
                    IEnumerator playCardE = SelectHeroToPlayCard(this.HeroTurnTakerController);
                    // Under Unity, the caller waits on the started coroutine; otherwise
                    // ExhaustCoroutine runs it to the end here, and the null yield still gives
                    // this iterator a step.
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(playCardE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(playCardE);
                        yield return null;
                    }
                            
                    break;
                case 1:
                    IEnumerator usePowerE = SelectHeroToUsePower(this.HeroTurnTakerController);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(usePowerE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(usePowerE);
                        yield return null;
                    }
                    break;
                case 2:
                    // Fires before a CancelAction whose cancelled action came from this character
                    // card; the null check skips actions without a card source.
                    base.AddToTemporaryTriggerList(base.AddTrigger<CancelAction>((CancelAction ca) => ca.ActionToCancel.CardSource != null && ca.ActionToCancel.CardSource.Card == CharacterCard, (CancelAction ca) => CancelResponse(ca), TriggerType.CancelAction, TriggerTiming.Before));

                    IEnumerator drawCardE = SelectHeroToDrawCard(this.HeroTurnTakerController);                    
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(drawCardE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(drawCardE);
                        yield return null;
                    }

                    // Clears the temporary triggers, including the cancel trigger added above, so
                    // that trigger holds only while the draw runs.
                    base.RemoveTemporaryTriggers();

                    break;
            }
            yield break;
        }

        public override bool AskIfCardMayPreventAction<T>(TurnTakerController ttc, CardController preventer)
        {
            // An incapacitated card may never prevent the action; the base rule is consulted only
            // otherwise.
            if (Card.IsIncapacitated)
                return false;
            return  base.AskIfCardMayPreventAction<T>(ttc,preventer);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Holds the options handed to SelectAndPerformFunction.
            List<Function> envOrHero = new List<Function>();

            //Option 1: Move an Environment card on the bottom of its deck
            Function moveEnv = new Function(base.DecisionMaker, "Move an environment card in play to the bottom of the environment deck", SelectionType.MoveCardOnBottomOfDeck, () => base.SelectCardFromLocationAndMoveIt(base.DecisionMaker, base.FindEnvironment().TurnTaker.PlayArea, new LinqCardCriteria(c => c.IsInPlay && c.IsEnvironment, "environment card in play", false, false), base.FindEnvironment().TurnTaker.Deck, false, true), base.FindCardsWhere(c => c.IsInPlay && c.IsEnvironment).Count() > 0);
            // The last argument of the move option is true only when at least one environment card
            // is in play.
            envOrHero.Add(moveEnv);

            //Option 2: One player may play a card
            Function playCard = new Function(DecisionMaker, "One player may play a card", SelectionType.TurnTaker, () => SelectHeroToPlayCard(DecisionMaker, false, true, false, null, null, new LinqTurnTakerCriteria((tt) => tt.IsHero && this.GameController.CanPlayCards(this.FindTurnTakerController(tt), GetCardSource())), false, true), FindTurnTakersWhere((tt) => this.GameController.CanPlayCards(this.FindTurnTakerController(tt), GetCardSource())).Count() > 0);
            // The availability check counts every turn taker that may play cards, while the
            // selection criteria limit the choice to heroes.
            envOrHero.Add(playCard);

            if (envOrHero.Count() > 0)
            {
                // The decision maker picks one option, and that option's coroutine runs.
                IEnumerator coroutine = SelectAndPerformFunction(DecisionMaker, envOrHero);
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
                IEnumerator coroutine = base.SendMessage("There are no envionment cards in play and no heroes that can play cards.");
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
            yield break;
        }
    }
}
