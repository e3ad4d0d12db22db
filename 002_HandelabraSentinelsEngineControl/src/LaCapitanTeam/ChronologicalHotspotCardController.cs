/*
 * At the start of each hero turn, reveals the top card of that hero's deck: a card that is not a
 * one-shot is played, and a one-shot is discarded. The resulting moves are collected and scanned.
 * Each one that is not a discard and lands in a hero-owned location costs that hero 3 psychic
 * damage, dealt by the hero's own character to itself. A hero with several character cards picks
 * which active one takes the hit.
 */
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitanTeam
{
    public class ChronologicalHotspotCardController : CardController
    {
        public ChronologicalHotspotCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }
        public override void AddTriggers()
        {
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt.IsHero, HeroStartTurnResponse, new TriggerType[] { TriggerType.RevealCard, TriggerType.DiscardCard, TriggerType.PutIntoPlay,TriggerType.DealDamage });
        }

        private IEnumerator HeroStartTurnResponse (PhaseChangeAction p)
        {
            var storedResults = new List<MoveCardAction>();
            // The criteria lets everything except one-shots be played; moves made by the reveal
            // are collected in storedResults for the damage check below.
            var reveal = RevealCard_PlayItOrDiscardIt(p.ToPhase.TurnTaker.Deck, true, false, new LinqCardCriteria((Card c) => !c.IsOneShot, (Func<string>)null), storedResults, true, this.TurnTaker);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(reveal);
            }
            else
            {
                this.GameController.ExhaustCoroutine(reveal);
                yield return null;
            }
            if (storedResults.Count()>0)
            {
                foreach(var x in storedResults)
                {
                    // Example: an Ongoing revealed from a hero's deck is played into that hero's
                    // area, so the move is not a discard and its destination is hero-owned, and
                    // damage follows. A one-shot is discarded and causes none.
                    if (!x.IsDiscard && x.Destination.OwnerTurnTaker.IsHero)
                    {
                        var hero = this.FindHeroTurnTakerController(x.Destination.OwnerTurnTaker as HeroTurnTaker);
                        if (!hero.HasMultipleCharacterCards)
                        {
                            // A hero with a single character card needs no choice; that card deals
                            // 3 psychic to itself.
                            var deal = this.DealDamageToSelf((Card c) => c == hero.CharacterCard, 3, DamageType.Psychic);
                            if (this.UseUnityCoroutines)
                            {
                                yield return this.GameController.StartCoroutine(deal);
                            }
                            else
                            {
                                this.GameController.ExhaustCoroutine(deal);
                                yield return null;
                            }
                        }
                        else
                        {
                            var storedDecision = new List<SelectCardDecision>();
                            // The hero's player chooses among their own character cards that are
                            // not incapacitated or out of the game.
                            var selection = this.SelectCard(hero, SelectionType.SelectTarget, new LinqCardCriteria((Card c) => c.Owner == hero.TurnTaker && c.IsCharacter && !c.IsIncapacitatedOrOutOfGame, "active hero character", true, false, null, null), storedDecision);
                            if (this.UseUnityCoroutines)
                            {
                                yield return this.GameController.StartCoroutine(selection);
                            }
                            else
                            {
                                this.GameController.ExhaustCoroutine(selection);
                                yield return null;
                            }
                            var decision = storedDecision.FirstOrDefault();
                            // No damage is dealt when the decision holds no selected card.
                            if (decision != null && decision.SelectedCard != null)
                            {
                                var deal = this.DealDamageToSelf((Card c) => c == decision.SelectedCard, 3, DamageType.Psychic);
                                if (this.UseUnityCoroutines)
                                {
                                    yield return this.GameController.StartCoroutine(deal);
                                }
                                else
                                {
                                    this.GameController.ExhaustCoroutine(deal);
                                    yield return null;
                                }
                            }


                        }

                    }

                }
            }
        }






    }
}
