/*
 * Makes every in-play card that matches a criteria act as a damage source in turn, each dealing
 * the same damage by one targeting rule. A loop re-queries the eligible sources after each hit, so
 * sources that leave play drop out. A source is skipped once recorded with its play index, and
 * becomes eligible again if that index changes. When several sources remain, the player picks the
 * next one. Damage goes through one of the single-source helpers, and if no source is in play at
 * the start only a message is sent.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class CardController
    {
        protected IEnumerator MultipleDamageSourcesDealDamageToOneTarget(LinqCardCriteria damageSourceCriteria, TargetType targetType, int? ranking, LinqCardCriteria targetCriteria, int amount, DamageType type, bool isIrreducible = false, List<DealDamageAction> damageResults = null)
        {
            // Record which damage sources have already dealt damage
            Dictionary<Card, int?> damageRecords = new Dictionary<Card, int?>();
            // Set once the player's choice comes back auto-decided; after that no more selections
            // are offered and the first eligible card in query order is used.
            bool foundMultipleQuantities = false;
            // The lambda reads damageRecords, so the dictionary must exist first; this first query
            // only decides between the damage loop and the no-sources message.
            IEnumerable<Card> cards = FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && damageSourceCriteria.Criteria(c) && (!damageRecords.ContainsKey(c) || damageRecords[c] != c.PlayIndex));
            Card selectedCard;

            if (cards.Count() > 0)
            {
                while (!GameController.IsGameOver)
                {
                    // Re-queried each pass so used sources drop out. For example, with A, B and C
                    // in play, the player picks among three, then among two, then the last deals
                    // damage without a choice, and the next query is empty.
                    cards = FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && damageSourceCriteria.Criteria(c) && (!damageRecords.ContainsKey(c) || damageRecords[c] != c.PlayIndex));
                    if (cards.Count() <= 0)
                    {
                        break;
                    }

                    // Used when there is one candidate, when no decision is returned, or when
                    // choices are auto-decided.
                    selectedCard = cards.First();

                    if (cards.Count() > 1 && !foundMultipleQuantities)
                    {
                        var storedResults = new List<SelectCardDecision>();
                        IEnumerator coroutine = SelectCard(DecisionMaker, SelectionType.CardToDealDamage, cards, storedResults);
                        // Under Unity the child coroutine is yielded to; otherwise it runs to
                        // completion before this one continues. The same pattern is used for every
                        // coroutine below.
                        if(UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                        }

                        if(storedResults.FirstOrDefault() != null)
                        {
                            if(storedResults.FirstOrDefault().AutoDecided)
                            {
                                foundMultipleQuantities = true;
                            }
                            else
                            {
                                selectedCard = GetSelectedCard(storedResults);
                            }
                        }
                    }

                    // Storing the play index, not just a flag, lets the same card act again if it
                    // later re-enters play with a different index.
                    damageRecords[selectedCard] = selectedCard.PlayIndex;

                    // dumb to have to do this, but gotta do it right :(
                    if(targetCriteria == null)
                    {
                        // A null criteria becomes one that accepts every card, since the branches
                        // below call its Criteria.
                        targetCriteria = new LinqCardCriteria((Card c) => true, "targets", false, false);
                    }

                    // Deal damage
                    IEnumerator damageCoroutine = null;
                    // Without a ranking, HighestHP, LowestHP and MostCardsInPlay aim at the
                    // first-ranked target.
                    int rank = (ranking.HasValue) ? ranking.Value : 1;
                    if (targetType == TargetType.All)
                    {
                        damageCoroutine = DealDamage(selectedCard, targetCriteria.Criteria, amount, type, isIrreducible, false, damageResults);
                    }
                    else if (targetType == TargetType.HighestHP)
                    {
                        damageCoroutine = DealDamageToHighestHP(selectedCard, rank, targetCriteria.Criteria, amount, type, isIrreducible, false, damageResults);
                    }
                    else if (targetType == TargetType.LowestHP)
                    {
                        damageCoroutine = DealDamageToLowestHP(selectedCard, rank, targetCriteria.Criteria, amount, type, isIrreducible, false, damageResults);
                    }
                    else if (targetType == TargetType.MostCardsInPlay)
                    {
                        damageCoroutine = DealDamageToMostCardsInPlay(selectedCard, rank, targetCriteria, amount, type, isIrreducible, false, damageResults);
                    }
                    else if (targetType == TargetType.SelectTarget)
                    {
                        damageCoroutine = SelectTargetAndDealDamage(selectedCard, amount, type, false, isIrreducible, targetCriteria.Criteria, null, damageResults);
                    }
                    if (damageCoroutine != null)
                    {
                        if(UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(damageCoroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(damageCoroutine);
                        }
                    }
                    else
                    {
                        // Any other target type leaves no coroutine, so the loop stops instead of
                        // logging once per source.
                        Log.Warning("MultipleDamageSourcesDealDamageToOneTarget did not provide target information for " + this.CardWithoutReplacements.Title + ".");
                        break;
                    }
                }
            }
            else
            {
                IEnumerator messageCoroutine = SendMessage("There are no " + damageSourceCriteria.GetDescription() + " in play to deal damage.");
                if(UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(messageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(messageCoroutine);
                }
            }
        }
    }
}
