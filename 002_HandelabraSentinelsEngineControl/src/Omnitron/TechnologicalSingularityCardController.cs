/*
 * When played, this card destroys all equipment cards. Then Omnitron deals each hero character
 * target 2 lightning damage once for every equipment card its owner lost. The destroy results
 * collected in destroyedCards decide the hit count for each target. A loop lets the decision maker
 * choose the order of targets, and each target is handled once. If Omnitron is out of play,
 * nothing was destroyed, or Omnitron cannot deal damage, only a message is sent and no damage is
 * dealt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Omnitron
{
    public class TechnologicalSingularityCardController : CardController
    {
        public TechnologicalSingularityCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            // DestroyCards fills this with its destroy actions; counting later filters on
            // WasCardDestroyed, so destructions that were prevented don't add hits.
            List<DestroyCardAction> destroyedCards = new List<DestroyCardAction>();
            IEnumerator action = this.DestroyCards(this.DecisionMaker, (Card c) => this.IsEquipment(c), false, destroyedCards, null, null);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(action);
            }
            else
            {
                this.GameController.ExhaustCoroutine(action);
                yield return null;
            }

            // Checked after the destruction, so equipment is still destroyed even when Omnitron is
            // not in play.
            if (!this.CharacterCard.IsInPlayAndHasGameText)
            {
                IEnumerator message = this.GameController.SendMessageAction("Omnitron is not in play, so " + Card.Title + " did not deal damage.", Priority.Medium, this.GetCardSource(), null, false);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(message);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("Omnitron is not in play, so no damage was dealt.");
            }
            else if (destroyedCards.Count() == 0)
            {
                IEnumerator message = this.GameController.SendMessageAction("There were no equipment cards destroyed, so " + Card.Title + " did not deal damage.", Priority.Medium, this.GetCardSource(), null, false);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(message);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("There were no equipment cards destroyed, so no damage was dealt.");
            }
            else
            {
                // Maps each hero character target in play to the number of equipment cards its
                // owner lost. Targets with zero are left out, so they are never offered. Example:
                // an owner who lost 3 equipment cards gives 3 separate hits of 2.
                Dictionary<Card, int> cardAttacks = new Dictionary<Card, int>();
                foreach (Card card in this.GameController.FindCardsWhere((Card c) => c.IsHeroCharacterCard && c.IsTarget && c.IsInPlay, true))
                {
                    int i = destroyedCards.Where(d => d.WasCardDestroyed && d.CardToDestroy.Card.Owner == card.Owner).Count();
                    if (i > 0)
                    {
                        cardAttacks[card] = i;
                    }
                }

                // True while the player is really choosing; once a selection is auto-decided,
                // later targets are taken in dictionary order without a prompt.
                bool stillCaring = true;
                //DealDamage and SelectTarget need these checks
                if (this.GameController.CanDealDamage(this.CharacterCard, true, this.GetCardSource()) != null)
                {
                    IEnumerator message = this.GameController.SendMessageAction("Omnitron cannot deal damage.", Priority.Low, this.GetCardSource(), null, false);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(message);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(message);
                        yield return null;
                    }
                }
                else
                    while (cardAttacks.Count() > 0 && CharacterCard.IsInPlayAndHasGameText && !this.GameController.IsGameOver && this.GameController.CanDealDamage(this.CharacterCard, true) == null)
                    {

                        // The loop ends when every target has been handled, Omnitron leaves play,
                        // the game ends, or Omnitron can no longer deal damage.
                        Card selectedCard = null;
                        if (stillCaring)
                        {
                            Func<Card, int?> numberOfTargetsForCard = delegate (Card target)
                            {
                                if (target == null)
                                    return null;
                                else
                                    return 2;
                            };

                            // Gives the stored hit count for a target, e.g. 3 for a hero whose
                            // owner lost three equipment cards.
                            Func<Card, int?> damageAmountForCard = delegate (Card target)
                            {
                                if (target == null)
                                    return null;
                                else
                                    return cardAttacks[target];
                            };

                            List<SelectTargetDecision> storedResults = new List<SelectTargetDecision>();
                            IEnumerator select = this.GameController.SelectTargetAndStoreResults(this.DecisionMaker, cardAttacks.Keys, storedResults, false, true, null, CharacterCard, numberOfTargetsForCard, new DamageType?(DamageType.Lightning), false, damageAmountForCard, null, null, null, null, SelectionType.SelectTarget, this.GetCardSource());
                            if (UseUnityCoroutines)
                            {
                                yield return this.GameController.StartCoroutine(select);
                            }
                            else
                            {
                                this.GameController.ExhaustCoroutine(select);
                                yield return null;
                            }
                            // If no decision completed, selectedCard stays null and nothing is
                            // dealt or removed on this pass.
                            SelectTargetDecision selectDecision = storedResults.FirstOrDefault(d => d.Completed);
                            if (selectDecision != null)
                            {
                                selectedCard = selectDecision.SelectedCard;
                                // When the engine auto-decides, for example with one option left,
                                // the remaining passes skip the prompt.
                                stillCaring = !selectDecision.AutoDecided;
                            }
                        }
                        else
                        {
                            selectedCard = cardAttacks.Keys.FirstOrDefault();
                        }

                        if (selectedCard != null)
                        {
                            // Each hit is its own 2 lightning damage, and Omnitron's presence is
                            // checked before each one, so the remaining hits stop if it leaves
                            // play.
                            int attacks = cardAttacks[selectedCard];
                            for (int i = 0; i < attacks; i++)
                            {
                                if (CharacterCard.IsInPlayAndHasGameText)
                                {
                                    IEnumerator damage = this.DealDamage(this.CharacterCard, selectedCard, 2, DamageType.Lightning);
                                    if (UseUnityCoroutines)
                                    {
                                        yield return this.GameController.StartCoroutine(damage);
                                    }
                                    else
                                    {
                                        this.GameController.ExhaustCoroutine(damage);
                                        yield return null;
                                    }
                                }
                            }
                            // The target is removed after its hits whether or not they landed, so
                            // each target is chosen at most once.
                            cardAttacks.Remove(selectedCard);
                        }
                        // Cleared so the next pass starts with no target chosen.
                        selectedCard = null;
                    }
            }
        }
    }
}
