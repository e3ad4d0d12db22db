/*
 * When played, the villain character card deals the highest-HP hero target 2 melee damage, and the
 * players may then jointly avert a penalty. If every player agrees, each discards 1 card;
 * otherwise the owner of the damaged target discards their whole hand. The damage result is
 * captured in a list so the follow-up knows which target was hit. If not all non-flipped heroes
 * hold cards, the vote is skipped, a message is shown and the hand discard happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.FrightTrainTeam
{
    public class ImprobableGrappleCardController : CardController
    {
        public ImprobableGrappleCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Useful to see what the dealt damage will be.
            this.SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        public override IEnumerator Play()
        {
            List<DealDamageAction> storedDamageResults = new List<DealDamageAction>();

            // storedDamageResults collects the resulting DealDamageAction for the checks below.
            IEnumerator coroutine = DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, 2, DamageType.Melee, false, false, storedDamageResults, 1, null, null, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            DealDamageAction action = storedDamageResults.FirstOrDefault();
            // The penalty is skipped if the villain character card is incapacitated or out of the
            // game, if no damage action was recorded, or if the target has no owner to discard.
            if (!CharacterCard.IsIncapacitatedOrOutOfGame && action != null && action.OriginalTarget != null && action.OriginalTarget.Owner != null)
            {
                // The penalty is the default; only a unanimous yes clears it.
                bool shouldDiscardHand = true;

                Log.Debug("Each player may discard 1 card each to prevent the target's player discarding their hand.");

                if (this.DoAllNonFlippedHeroesHaveCardsInHand)
                {
                    List<bool> storedResults = new List<bool>();
                    // Every hero that is not incapacitated or out of the game is asked whether to
                    // discard 1 card each. The damaged card is shown as context, and storedResults
                    // receives the outcome.
                    IEnumerator decisionE = base.MakeUnanimousDecision(
                        hero => !hero.IsIncapacitatedOrOutOfGame,
                        SelectionType.DiscardCard,
                        1,
                        false,
                        storedResults,
                        associatedCards: new Card[] { action.OriginalTarget }
                    );
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(decisionE);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(decisionE);
                        yield return null;
                    }

                    // An empty result, or a first value of false, means there was no agreement, so
                    // the hand discard below still happens.
                    if (storedResults.Count() > 0 && storedResults.First())
                    {
                        coroutine = EachPlayerDiscardsCards(1, 1);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }

                        shouldDiscardHand = false; // The players agreed to discard a card each. We're done here!
                    }
                }
                else
                {
                    // If some hand is empty the offer can't be made, so this is only announced and
                    // shouldDiscardHand stays true.
                    coroutine = GameController.SendMessageAction("Not all players have enough cards to discard for " + Card.Title + ".", Priority.High, GetCardSource(), new Card[] { Card });
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    Log.Debug("Not all players have enough cards to discard for " + Card.Title + ".");
                }

                // If the players didn't discard a card, or couldn't be asked whether to discard a card, proceed as normal.
                if (shouldDiscardHand)
                {
                    // The hand discarded belongs to the hero that owns the original target, the
                    // card picked before any redirection.
                    coroutine = DiscardHand(FindHeroTurnTakerController(action.OriginalTarget.Owner.ToHero()));
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
            }
        }
    }
}
