/*
 * Drives the team-level incapacitation card. While face up, it watches flip, bulk-removal and move
 * actions and flips itself once no other active character card of the team remains. While flipped,
 * it flips back when one of the team's character cards enters play as a target. After each flip,
 * AfterFlipCardImmediateResponse drops all triggers and adds those for the current face. Four
 * incapacitated abilities are offered by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
    public class TheSentinelsInstructionsCardController : CharacterCardWithIncapacitationController
    {
        public TheSentinelsInstructionsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        /// <summary>
        /// Runs at setup and again after each flip; the branch picks the trigger for the current
        /// face.
        /// </summary>
        public override void AddSideTriggers()
        {
            if (!Card.IsFlipped)
            {
                Func<GameAction, bool> deadCondition = (GameAction ga) =>
                {
                    // The card scan runs only after these three action types. The c != Card check
                    // keeps this card from counting itself: once the last active character card of
                    // the team leaves, the count is 0 and the flip fires.
                    if ((ga is FlipCardAction || ga is BulkRemoveTargetsAction || ga is MoveCardAction)
                        && !Card.IsFlipped && FindCardsWhere((Card c) => c.Owner == TurnTaker && c.IsHeroCharacterCard && c.IsActive && c != Card).Count() == 0)
                    {
                        return true;
                    }
                    return false;
                };

                //Flip Condition
                AddSideTrigger(
                    AddTrigger<GameAction>(
                        deadCondition,
                        (ga) =>
                        {
                            // With TriggerTiming.After, the flip happens once the triggering
                            // action has resolved.
                            return FlipCard(Card);
                        },
                        TriggerType.FlipCard,
                        TriggerTiming.After
                    )
                );
            }
            else //If flipped
            {
                //Return Card To Play Area
                AddSideTriggers(
                    AddTargetEntersPlayTrigger(
                        c => Card.IsFlipped && CharacterCards.Contains(c),
                        c => FlipCard(Card),
                        TriggerType.Hidden,
                        TriggerTiming.After
                    )
                );
            }
        }



        public override IEnumerator AfterFlipCardImmediateResponse()
        {
            // Removing first keeps the old face's trigger from staying registered alongside the
            // new one.
            RemoveAllTriggers();
            //flip side triggers
            AddSideTriggers();

            yield return null;
        }

        /// <summary>
        /// Indexes 0 to 3 select an ability; any other index does nothing.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        //One hero may regain 2HP.
                        IEnumerator coroutine = SelectAndGainHP(DecisionMaker, 2, false);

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

                    break;
                case 1:
                    {
                        //One hero may play a card.
                        IEnumerator coroutine = SelectHeroToPlayCard(DecisionMaker, false);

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
                    break;
                case 2:
                    {
                        //A hero may draw a card.
                        IEnumerator coroutine = SelectHeroToDrawCard(DecisionMaker);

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
                    break;
                // With optional: false, the player cannot decline the destruction.
                case 3:
                    {
                        //Destroy an ongoing card.
                        IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria(c => c.IsOngoing, "ongoing", true), optional: false);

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
                    break;
            }
        }
    }
}
