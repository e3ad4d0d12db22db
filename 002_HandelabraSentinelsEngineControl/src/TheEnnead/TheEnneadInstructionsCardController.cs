/*
 * Drives the Ennead as a team. On either side, the villains lose once an action other than game
 * over or an achievement increment leaves no villain target in play. The face-up side flips at the
 * start of the villain turn once nothing remains under the shrine. The flipped side heals villains
 * by H - 2 at end of turn, so 5 heroes heal 3, and when advanced adds 1 to villain target damage.
 * In challenge games, villain one-shots count as carrying all three symbols.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public class TheEnneadInstructionsCardController : VillainCharacterCardController
    {
        public TheEnneadInstructionsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Show the number of villain targets in play
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((c) => c.IsVillain && c.IsTarget, "villain target"));

            // Joins the indestructibility list answered by AskIfCardIsIndestructible below, which
            // covers only this card.
            AddThisCardControllerToList(CardControllerListType.MakesIndestructible);

            if (IsGameChallenge)
            {
                // Keyword changes are registered only in challenge games, and both keyword methods
                // still test IsGameChallenge themselves.
                AddThisCardControllerToList(CardControllerListType.ModifiesKeywords);
            }
        }

        public override void AddDependentSpecialStrings()
        {
            Card shrine = TurnTaker.FindCard("TheShrineOfTheEnnead");
            if (shrine != null)
            {
                // The count under the shrine shows only while this card is face up; if the shrine
                // card is not found, no count is added.
                SpecialStringMaker.ShowNumberOfCardsUnderCard(shrine).Condition = () => !Card.IsFlipped;
            }
        }

        /// <summary>
        /// The defeat check skips GameOverAction and IncrementAchievementAction, so the game over
        /// it raises does not set it off again.
        /// </summary>
        public override void AddSideTriggers()
        {
            // When all the villain targets are defeated, the villains are defeated
            AddSideTrigger(AddTrigger((GameAction g) => !(g is GameOverAction) && !(g is IncrementAchievementAction) && FindCardsWhere((c) => c.IsInPlayAndHasGameText && c.IsVillain && c.IsTarget).Count() == 0, (GameAction g) => DefeatedResponse(g), new TriggerType[] { TriggerType.GameOver, TriggerType.Hidden }, TriggerTiming.After));

            if (!Card.IsFlipped)
            {
                // The flip condition is read at the start of the villain turn, so after the last
                // card leaves the shrine the flip waits for that point.
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => FlipCard(this), TriggerType.FlipCard, (PhaseChangeAction p) => FindCard("TheShrineOfTheEnnead").UnderLocation.Cards.Count() == 0));

                if (this.GameController.Game.IsAdvanced)
                {
                    // Advanced only: at each start of the villain turn, while any cards remain
                    // under the shrine, the top one is moved into the villain play area.
                    AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => MoveIntoPlay(this.TurnTakerController, FindCard("TheShrineOfTheEnnead").UnderLocation.TopCard, this.TurnTaker), TriggerType.MoveCard, (PhaseChangeAction p) => FindCard("TheShrineOfTheEnnead").UnderLocation.Cards.Count() > 0));
                }
            }
            else
            {
                // At the end of the villain turn...        
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => GainHP(this.DecisionMaker, (Card c) => c.IsVillain, H - 2), TriggerType.GainHP));

                // ...whilst advanced...
                if (this.GameController.Game.IsAdvanced)
                {
                    // ...all villain targets deal 1 extra damage
                    Func<DealDamageAction, bool> extraDamageCriteria = (DealDamageAction dd) => dd.DamageSource.IsVillain && dd.DamageSource.IsTarget;
                    // Applies to any damage whose source is a villain target.
                    AddSideTrigger(AddIncreaseDamageTrigger(extraDamageCriteria, 1));
                }
            }
        }

        #region Indestructibility
        public override bool AskIfCardIsIndestructible(Card card)
        {
            return card == this.Card;
        }
        #endregion

        #region Keywords
        /// <summary>
        /// In challenge games a villain one-shot answers yes for each of the three symbols, so
        /// trashing it can set off a symbol trigger of any keyword. Anything else goes to the base.
        /// </summary>
        public override bool AskIfCardContainsKeyword(Card card, string keyword, bool evenIfUnderCard = false, bool evenIfFaceDown = false)
        {
            if (IsGameChallenge && card.IsVillain)
            {
                if (card.IsOneShot)
                {
                    if (keyword == "{ankh}" || keyword == "{elements}" || keyword == "{sun}")
                    {
                        return true;
                    }
                }
            }
            return base.AskIfCardContainsKeyword(card, keyword, evenIfUnderCard, evenIfFaceDown);
        }

        /// <summary>
        /// Lists only the symbols missing from the card's definition. For example, a one-shot that
        /// already has {sun} gets {ankh} and {elements}, and one with all three gets an empty list
        /// rather than the base result.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<string> AskForCardAdditionalKeywords(Card card)
        {
            if (IsGameChallenge && card.IsVillain)
            {
                if (card.IsOneShot)
                {
                    var addKeyword = new List<string>();
                    if (!card.Definition.Keywords.Contains("{ankh}"))
                    {
                        addKeyword.Add("{ankh}");
                    }
                    if (!card.Definition.Keywords.Contains("{elements}"))
                    {
                        addKeyword.Add("{elements}");
                    }
                    if (!card.Definition.Keywords.Contains("{sun}"))
                    {
                        addKeyword.Add("{sun}");
                    }
                    return addKeyword;
                }
            }
            return base.AskForCardAdditionalKeywords(card);
        }
        #endregion Keywords
    }
}
