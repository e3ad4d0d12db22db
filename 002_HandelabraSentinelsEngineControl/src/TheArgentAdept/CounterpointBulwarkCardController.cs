/*
 * Song card. Its Perform step lets the decision maker pick up to two different targets in play,
 * one at a time, and gives each its own damage reduction of 1. Its Accompany step lets a hero draw
 * a card. The selectedTargets list is read by the selection criterion on every round, so a card
 * picked in the first round is filtered out of the second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class CounterpointBulwarkCardController : SongCardController
    {
        public CounterpointBulwarkCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator ActivatePerform()
        {
            // Select up to 2 targets
            List<Card> selectedTargets = new List<Card>();
            // At most two rounds, each a separate single-card decision. Picking A and then B adds
            // two independent effects, one per card.
            for (int i = 0; i < 2; i++)
            {
                // A fresh result list each round, so GetSelectedCard only sees this round's
                // choice.
                List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
                IEnumerator coroutine = SelectCard(this.DecisionMaker, SelectionType.SelectTargetFriendly, new LinqCardCriteria((Card c) => c.IsInPlayAndHasGameText && c.IsTarget && !selectedTargets.Contains(c), "targets in play", false, false), storedResults, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                Card selected = GetSelectedCard(storedResults);
                // When the decision yields no card, the loop stops at once. Zero, one or two
                // effects can therefore be added.
                if (selected == null)
                {
                    break;
                }
                selectedTargets.Add(selected);

                // Damage dealt to the selected card is reduced by 1. The effect ends at the start
                // of this turn taker's next turn, or earlier if that card leaves play.
                ReduceDamageStatusEffect reduceDamageStatusEffect = new ReduceDamageStatusEffect(1);
                reduceDamageStatusEffect.TargetCriteria.IsSpecificCard = selected;
                reduceDamageStatusEffect.UntilStartOfNextTurn(this.TurnTaker);
                reduceDamageStatusEffect.UntilCardLeavesPlay(selected);
                coroutine = base.AddStatusEffect(reduceDamageStatusEffect, true);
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
            yield break;
        }

        public override IEnumerator ActivateAccompany()
        {
            // One hero is chosen to draw a single card, with the count passed as 1.
            IEnumerator coroutine = SelectHeroToDrawCard(this.HeroTurnTakerController, false, true, false, null, 1, null);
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
