/*
 * Drives Sergeant Steel's character card in a villain-team game. On the front side it registers an
 * end-of-turn trigger that activates the highest-HP villain agent's FilterAbility and then has
 * Sergeant Steel shoot the highest-HP hero. In advanced mode it also adds +1 damage for this card
 * and for agents. On the flipped side it instead acts at the start of each villain turn taker's
 * turn that still has an active team character: one of that turn taker's active character cards
 * deals 1 projectile to the highest-HP hero. The value of Card.IsFlipped when AddSideTriggers runs
 * decides which set is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.SergeantSteelTeam
{
    public class SergeantSteelTeamCharacterCardController : VillainTeamCharacterCardController
    {
        public SergeantSteelTeamCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Registers special strings for the villain agent with the highest HP and the hero
            // target with the highest HP, which are the cards the end-of-turn effect targets.
            SpecialStringMaker.ShowHighestHP(1, cardCriteria: new LinqCardCriteria(c => c.IsVillain && c.IsAgent, "villain agent"));
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddSideTriggers()
        {
            if(!Card.IsFlipped)
            {
                this.AddSideTrigger(this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, EndTurnFilterResponse, TriggerType.DealDamage));
                if (TurnTaker.IsAdvanced)
                {
                    // Advanced only: this increase adds to the agents' own boosts. For example,
                    // with Field Inventor also in play, an agent's 2 damage becomes 4.
                    this.AddSideTrigger(this.AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsCard && (dd.DamageSource.Card == this.Card || dd.DamageSource.Card.IsAgent), 1));
                }
            }
            else
            {
                // The condition tests any villain turn taker that has an active villain team
                // character, so this trigger also runs on teammates' turns.
                this.AddSideTrigger(AddStartOfTurnTrigger((tt) => tt.IsVillain && tt.HasCardsWhere((c) => c.IsVillainTeamCharacter && c.IsActive), StartTurnIncapResponse, TriggerType.DealDamage));
            }
        }

        private IEnumerator EndTurnFilterResponse(PhaseChangeAction p)
        {
            List<Card> storedResults = new List<Card>();
            // storedResults receives the villain agent with the highest HP. It stays empty when
            // none is found, which leads to the message branch.
            IEnumerator coroutine = FindTargetWithHighestHitPoints(1, (Card c) => c.IsVillain && c.IsAgent, storedResults);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            Card card = storedResults.FirstOrDefault();

            if (card != null)
            {
                // Any villain agent that can be found here needs a controller derived from
                // FilterAgentCardController, because the cast result is used to call
                // FilterAbility.
                FilterAgentCardController agentController = FindCardController(card) as FilterAgentCardController;
                coroutine = agentController.FilterAbility();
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
            else
            {

                coroutine = SendMessage("There are no villain agents in play with abilities to activate.");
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

            // Runs whether or not an agent acted. If Bomb Specialist is in play and this damage
            // lands, 2 fire to the same hero follows.
            coroutine = DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 2, DamageType.Projectile);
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

        private IEnumerator StartTurnIncapResponse(PhaseChangeAction p)
        {
            // A turn taker with several character cards chooses one active card through
            // DecisionMaker. A turn taker with a single character card uses it only if it is
            // active.
            if (p.ToPhase.TurnTaker.HasMultipleCharacterCards)
            {
                List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
                IEnumerator coroutine = SelectCard(this.DecisionMaker, SelectionType.CardToDealDamage, new LinqCardCriteria((Card c) => p.ToPhase.TurnTaker.CharacterCards.Contains(c) && c.IsActive, "active character cards in this play area"), storedResults);

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                SelectCardDecision selected = storedResults.FirstOrDefault();
                if (selected != null)
                {
                    coroutine = SendMessage(Card.Title + " causes " + selected.SelectedCard.Title + " to deal damage.", Priority.Low, null, true);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }

                    // The chosen card, not Sergeant Steel, is the damage source. It deals 1
                    // projectile to the highest-HP hero.
                    coroutine = DealDamageToHighestHP(selected.SelectedCard, 1, (Card c) => c.IsHero, 1, DamageType.Projectile);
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
            }
            else if (p.ToPhase.TurnTaker.CharacterCard.IsActive)
            {
                Card cardToDealDamage = p.ToPhase.TurnTaker.CharacterCard;

                IEnumerator coroutine = SendMessage(Card.Title + " causes " + cardToDealDamage.Title + " to deal damage.", Priority.Low, null, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                coroutine = DealDamageToHighestHP(cardToDealDamage, 1, (Card c) => c.IsHero, 1, DamageType.Projectile);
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
        }
    }
}
