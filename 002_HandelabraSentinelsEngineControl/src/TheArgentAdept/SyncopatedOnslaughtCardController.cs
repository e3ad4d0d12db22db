/*
 * Song card. Its Perform step lets the decision maker pick up to two different targets in play,
 * one per round, and makes damage dealt by each picked card 1 higher. Its Accompany step has this
 * hero deal 1 sonic damage to a chosen target. The selectedCards list is shared with the selection
 * criterion, so a card already picked is filtered out of the next round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class SyncopatedOnslaughtCardController : SongCardController
    {
        public SyncopatedOnslaughtCardController(Card card, TurnTakerController turnTakerController)
             : base(card, turnTakerController)
        {
        }

        public override IEnumerator ActivatePerform()
        {
            // Select up to 2 targets
            List<Card> selectedCards = new List<Card>();
            // Two rounds at most. Each adds its own status effect, so picking two cards gives two
            // separate increases, not one effect covering both.
            for (int i = 0; i < 2; i++)
            {
                // Select target
                List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
                IEnumerator coroutine = SelectCard(this.DecisionMaker, SelectionType.SelectTargetFriendly, new LinqCardCriteria((Card c) =>
                    c.IsInPlayAndHasGameText && c.IsTarget && !selectedCards.Contains(c), "targets in play", false, false),
                    storedResults, true);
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
                // A decision with no card ends the loop. The second round is skipped, and so is
                // adding any further effect.
                if (selected == null)
                {
                    break;
                }
                selectedCards.Add(selected);

                // Add increase damage effect for that target
                IncreaseDamageStatusEffect increaseDamageStatus = new IncreaseDamageStatusEffect(1);
                // SourceCriteria, not TargetCriteria: the increase applies to damage the selected
                // card deals. For example, a picked target that would deal 2 deals 3 instead.
                increaseDamageStatus.SourceCriteria.IsSpecificCard = selected;
                // The effect ends at the start of this turn taker's next turn, or sooner if the
                // selected card leaves play.
                increaseDamageStatus.UntilStartOfNextTurn(TurnTaker);
                increaseDamageStatus.UntilCardLeavesPlay(selected);
                coroutine = AddStatusEffect(increaseDamageStatus, true);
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
            // Select and deal 1 sonic
            IEnumerator coroutine = SelectTargetAndDealDamage(this.CharacterCard, 1, DamageType.Sonic);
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
