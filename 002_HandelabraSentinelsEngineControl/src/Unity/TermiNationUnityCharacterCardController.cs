/*
 * Gives a hero character a power and three incapacitated abilities. The power offers a choice of
 * mechanical golem in play, then destroys the chosen golem into this hero's deck and shuffles that
 * deck. It then lets the hero move a mechanical golem from their trash into their play area, and
 * finally draws a card. When no golem is in play, the power sends a message instead of making the
 * choice. The incapacitated ability index selects one of three effects: another hero uses a power,
 * an ongoing card is destroyed, or a damage-reduction status effect is added.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class TermiNationUnityCharacterCardController : HeroCharacterCardController
    {
        public TermiNationUnityCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The list is materialised once, so the count check and the selection see the same
            // golems.
            var golemsInPlay = FindCardsWhere((Card c) => c.IsMechanicalGolem && c.IsInPlay).ToList();

            if (golemsInPlay.Count > 0)
            {
                List<SelectCardDecision> storedResults = new List<SelectCardDecision>();

                // The selection writes the player's choice into storedResults, which is read after
                // the coroutine finishes.
                var selectRoutine = this.SelectCard(DecisionMaker, SelectionType.DestroyCard, golemsInPlay, storedResults);

                if (this.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(selectRoutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(selectRoutine);
                    yield return null;
                }

                // FirstOrDefault yields null when no decision was stored, and in that case the
                // destroy step is skipped.
                SelectCardDecision decision = storedResults.FirstOrDefault();

                //shuffle into the deck


                if (decision != null && decision.SelectedCard != null)
                {
                    Card golem = decision.SelectedCard;

                    // The message is sent before the destruction, so it appears ahead of the
                    // card's move.
                    var messageRoutine = SendMessage($"{golem.Title} is shuffled into {TurnTaker.Name}'s deck instead of going to the trash.", Priority.Medium, null, true);

                    if (this.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(messageRoutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(messageRoutine);
                        yield return null;
                    }

                    var loc = TurnTaker.Deck;

                    // The shuffle is created here but handed to DestroyCard through the lambda, so
                    // it runs after the destroyed golem has gone to the deck.
                    var postDestroyAction = ShuffleDeck(DecisionMaker, TurnTaker);

                    //move the card to the deck
                    var destroyRoutine = this.DestroyCard(golem, false, null, null, null, Card, loc, () => postDestroyAction);

                    if (this.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(destroyRoutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(destroyRoutine);
                        yield return null;
                    }
                }
            }
            else
            {
                // With no golem in play, the power skips straight to the trash step after this
                // message.
                var messageRoutine = SendMessage($"There are no mechanical golems in play.", Priority.Low, null, false);

                if (this.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(messageRoutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(messageRoutine);
                    yield return null;
                }
            }

            // This step runs whether or not a golem was destroyed. A golem just sent to the deck
            // is not in the trash, so it cannot be the one chosen here.
            var routine = base.SelectCardFromLocationAndMoveIt(DecisionMaker, DecisionMaker.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsMechanicalGolem, "mechanical golem"), DecisionMaker.TurnTaker.PlayArea, true, true, false);

            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(routine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(routine);
                yield return null;
            }

            // Drawing is the last step and happens in every path through the power.
            routine = base.DrawCard(DecisionMaker.HeroTurnTaker, true, null, true);

            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(routine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(routine);
                yield return null;
            }
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            // An index outside 0 to 2 matches no case and only reaches the final yield.
            switch (index)
            {
                case 0:
                    {
                        // Lets the player pick another hero, who then uses a power.
                        var routine = this.SelectHeroToUsePower(base.HeroTurnTakerController, false, true, false, null, null, true, true);
                        if (UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(routine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(routine);
                            yield return null;
                        }
                        break;
                    }
                case 1:
                    {
                        // The player picks one Ongoing card in play to destroy.
                        var routine = SelectAndDestroyCard(this.HeroTurnTakerController, new LinqCardCriteria(c => c.IsOngoing, "ongoing"));

                        if (UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(routine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(routine);
                            yield return null;
                        }
                        break;
                    }
                case 2:
                    {
                        // The status effect reduces damage by 2 and lasts until the start of this
                        // hero's next turn. Setting IsCharacter to false limits it to targets that
                        // are not character cards.
                        ReduceDamageStatusEffect statusEffect = new ReduceDamageStatusEffect(2);
                        statusEffect.UntilStartOfNextTurn(TurnTaker);
                        statusEffect.TargetCriteria.IsCharacter = false;

                        var routine = base.AddStatusEffect(statusEffect);

                        if (UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(routine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(routine);
                            yield return null;
                        }
                        break;
                    }
            }
            yield return null;
            yield break;
        }
    }
}
