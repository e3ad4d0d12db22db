/*
 * Card that, at the end of its owner's turn, deals 4 energy damage to the non-villain target with
 * the highest HP. When the hero with identifier ParseCharacter is active in the game, a second
 * end-of-turn trigger also destroys an environment card, a hero ongoing card and an equipment
 * card, one after another.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GreazerTeam
{
    public class RahazarCardController : CardController
    {
        //==============================================================
        // dead control
        //==============================================================
        
        public RahazarCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            //damage smth at end turn
            SpecialStringMaker.ShowNonVillainTargetWithHighestHP(1, 1);
        }


        //==============================================================
        // damn hippies
        //==============================================================

        public override void AddTriggers()
        {
            //energy damage
            AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => !c.IsVillain, TargetType.HighestHP, 4, DamageType.Energy);

            //destroy actions
            base.AddEndOfTurnTrigger(tt => IsHeroActiveInThisGame("ParseCharacter") && tt == TurnTaker, EndOfTurnRahazarResponse, TriggerType.DestroyCard);
        }

        /// <summary>
        /// Runs only if the trigger's criteria found ParseCharacter active at that end of turn.
        /// Each of the three destructions is a separate DecisionMaker selection and resolves before
        /// the next one starts.
        /// </summary>
        private IEnumerator EndOfTurnRahazarResponse(PhaseChangeAction p)
        {
            //destroy environment card
            IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((c) => c.IsEnvironment, "environment", true));
            // Under Unity the engine schedules each step; otherwise ExhaustCoroutine finishes it
            // here, so environment, ongoing and equipment are handled in that order either way.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            //destroy hero ongoing card
            coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((c) => c.IsHero && c.IsOngoing, "hero ongoing", true));
            // The chosen card must be both a hero card and an ongoing card.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            //destroy hero equipment card
            coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((c) => IsEquipment(c), "equipment", true));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield break;
        }
    }
}
