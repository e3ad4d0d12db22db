/*
 * Redirects the first damage each target deals in a turn back onto that source. It also answers
 * villain queries whose source card is a hero, so villain cards and turn takers read as
 * non-villain and hero ones as villain. A per-source, per-turn card property marks sources that
 * were already redirected, so the before-trigger fires at most once per source each turn.
 */
using Handelabra;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MMFFCC
{
    public class MazeOfMirrorsCardController : CardController
    {
        public MazeOfMirrorsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // This list registration goes with the AskIfIsVillain overrides below, which change
            // how cards and turn takers are classed.
            AddThisCardControllerToList(CardControllerListType.ModifiesDeckKind);
        }

        // Key for whether a damage source's first damage this turn has been redirected to itself
        private const string FirstDamageRedirectedToSelf = "FirstDamageRedirectedToSelf";

        public override void AddTriggers()
        {
            // The first damage each target deals each turn is redirected to itself.
            AddTrigger(
                (DealDamageAction dd) =>
                    !HasBeenSetToTrueThisTurn(GeneratePerTargetKey(MazeOfMirrorsCardController.FirstDamageRedirectedToSelf, dd.DamageSource))
                    && dd.DamageSource.IsTarget
                ,
                RedirectDamageResponse, 
                TriggerType.RedirectDamage, 
                TriggerTiming.Before
            );
        }

        IEnumerator RedirectDamageResponse(DealDamageAction dd)
        {
            // The key is set before redirecting. After that, the trigger's
            // HasBeenSetToTrueThisTurn check fails for this source until the turn ends, so a
            // second hit by the same source lands normally.
            SetCardPropertyToTrueIfRealAction(GeneratePerTargetKey(MazeOfMirrorsCardController.FirstDamageRedirectedToSelf, dd.DamageSource));
            var e = RedirectDamage(
                newTarget: dd.DamageSource.Card,
                dealDamage: dd
            );

            if(UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Returning null leaves the classification unchanged, and only queries from hero source
        /// cards are swapped. For example, a hero card checking a villain card gets false, and
        /// checking a hero card gets true.
        /// </summary>
        public override bool? AskIfIsVillain(Card card, CardSource cardSource)
        {
            if (cardSource.Card.IsHero && card.IsVillain)
            {
                return new bool?(false);
            }
            if (cardSource.Card.IsHero && card.IsHero)
            {
                return new bool?(true);
            }
            return default(bool?);
        }

        public override bool? AskIfIsVillain(TurnTaker tt, CardSource cardSource)
        {
            if (cardSource.Card.IsHero && tt.IsVillain)
            {
                return new bool?(false);
            }
            if (cardSource.Card.IsHero && tt.IsHero)
            {
                return new bool?(true);
            }
            return default(bool?);
        }
    }
}
