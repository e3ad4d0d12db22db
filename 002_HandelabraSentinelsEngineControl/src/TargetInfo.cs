/*
 * Describes how to pick targets, either by highest or lowest hit points, or by the heroes with the
 * most or fewest cards in play. GetTargets resolves that into cards. Exactly one of the two
 * nullable mode fields is set by each constructor, and that field selects the branch GetTargets
 * takes. Ranking and count are functions, so they are evaluated only when GetTargets runs. Found
 * cards are gathered in a local list and appended to the caller's list only at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class TargetInfo
    {
        /// <summary>
        /// Nullable so GetTargets can tell which constructor was used; the HP branches are tried
        /// before the card-count branch.
        /// </summary>
        public HighestLowestHP? HighestLowestHPValue;
        public MostFewestCards? MostFewestCardsValue;
        public Func<int> Ranking;
        public Func<int> NumberOfTargets;
        public LinqCardCriteria TargetCriteria;
        public Func<TurnTaker, bool> TurnTakerCriteria;
        public Func<Card, bool> CardInPlayCriteria;

        /// <summary>
        /// Wraps the fixed numbers in functions returning them.
        /// </summary>
        public TargetInfo(HighestLowestHP highestLowest, int ranking, int numberOfTargets, LinqCardCriteria targetCriteria)
            : this(highestLowest, () => ranking, () => numberOfTargets, targetCriteria)
        { }

        /// <summary>
        /// No defaults are applied here. The criteria must be non-null because GetTargets reads
        /// TargetCriteria.Criteria.
        /// </summary>
        public TargetInfo(HighestLowestHP highestLowest, Func<int> ranking, Func<int> numberOfTargets, LinqCardCriteria targetCriteria)
        {
            HighestLowestHPValue = highestLowest;
            Ranking = ranking;
            NumberOfTargets = numberOfTargets;
            TargetCriteria = targetCriteria;
        }

        public TargetInfo(MostFewestCards mostLeast, Func<int> ranking, Func<int> numberOfTargets, LinqCardCriteria targetCriteria, Func<Card, bool> cardInPlayCriteria)
        {
            MostFewestCardsValue = mostLeast;
            Ranking = ranking;
            NumberOfTargets = numberOfTargets;

            // A missing filter defaults to one matching every card, described as "any targets".
            if (targetCriteria == null)
            {
                targetCriteria = new LinqCardCriteria(c => true, "any targets");
            }
            TargetCriteria = targetCriteria;

            if (cardInPlayCriteria == null)
            {
                // A missing filter counts every card in play.
                cardInPlayCriteria = c => true;
            }
            CardInPlayCriteria = cardInPlayCriteria;
        }

        /// <summary>
        /// Each nested search runs as a Unity coroutine when enabled; otherwise it is exhausted at
        /// once and one null is yielded. If neither mode field is set, nothing is found and
        /// storedResults is unchanged.
        /// </summary>
        public IEnumerator GetTargets(GameController gameController, List<Card> storedResults, GameAction gameAction, bool evenIfCannotDealDamage, SelectionType selectionType, CardSource cardSource, bool optional = false, SelectionType? mostFewestSelectionType = null)
        {
            var results = new List<Card>();
            var storedTurnTakers = new List<TurnTaker>();
            IEnumerator coroutine;

            if (HighestLowestHPValue != null && HighestLowestHPValue == HighestLowestHP.HighestHP)
            {
                coroutine = gameController.FindTargetsWithHighestHitPoints(Ranking(), NumberOfTargets(), TargetCriteria.Criteria, results, gameAction, null, evenIfCannotDealDamage, optional, null, cardSource);
                if (gameController.UseUnityCoroutines)
                {
                    yield return gameController.StartCoroutine(coroutine);
                }
                else
                {
                    gameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            else if (HighestLowestHPValue != null && HighestLowestHPValue == HighestLowestHP.LowestHP)
            {
                coroutine = gameController.FindTargetsWithLowestHitPoints(Ranking(), NumberOfTargets(), TargetCriteria.Criteria, results, gameAction, null, evenIfCannotDealDamage, optional, null, cardSource);
                if (gameController.UseUnityCoroutines)
                {
                    yield return gameController.StartCoroutine(coroutine);
                }
                else
                {
                    gameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            else if (MostFewestCardsValue != null)
            {
                var most = MostFewestCardsValue == MostFewestCards.MostCardsInPlay;
                SelectionType selType = most ? SelectionType.MostCardsInPlay : SelectionType.FewestCardsInPlay;
                // A caller-supplied selection type replaces the most or fewest default.
                if (mostFewestSelectionType != null)
                {
                    selType = mostFewestSelectionType.Value;
                }

                // Only heroes that are not incapacitated or out of the game are ranked.
                Func<TurnTaker, bool> turnTakerCriteria = (tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame;
                coroutine = gameController.DetermineTurnTakersWithMostOrFewest(
                    most,
                    Ranking(),
                    NumberOfTargets(),
                    turnTakerCriteria,
                    (tt) => gameController.FindCardsWhere(c => 
                        c.IsInPlay && !c.IsOneShot && c.Owner == tt && CardInPlayCriteria(c)).Count(), 
                    selType,
                    storedTurnTakers,
                    evenIfCannotDealDamage,
                    cardSource,
                    optional,
                    gameAction);
                if (gameController.UseUnityCoroutines)
                {
                    yield return gameController.StartCoroutine(coroutine);
                }
                else
                {
                    gameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                // Each chosen turn taker is turned into at most one character card.
                foreach (var tt in storedTurnTakers)
                {
                    var heroTurnTakerController = tt.IsHero ? gameController.FindHeroTurnTakerController(tt.ToHero()) : null;
                    var storedCharacter = new List<Card>();

                    var dc = new List<DealDamageAction>();
                    // A damage action is passed along in a list so the character search can take
                    // that damage into account.
                    if (gameAction is DealDamageAction)
                    {
                        dc.Add(gameAction as DealDamageAction);
                    }

                    coroutine = gameController.FindCharacterCard(heroTurnTakerController, tt, selectionType, storedCharacter, true, null, dc, cardSource);
                    if (gameController.UseUnityCoroutines)
                    {
                        yield return gameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        gameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    // Only the first card found is used; a turn taker with no character found adds
                    // nothing.
                    var character = storedCharacter.FirstOrDefault();

                    if (character != null)
                    {
                        results.Add(character);
                    }
                }
            }

            storedResults.AddRange(results);
        }
    }
}
