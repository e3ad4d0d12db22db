/*
 * Card that strikes the player holding the LivingPaycheck card. At the start of its own turn it
 * deals 5 sonic damage to the highest-HP target in that card owner's play area, then destroys one
 * ongoing card chosen from that area. The constructor and the trigger response each look up
 * LivingPaycheck themselves. Both do nothing when it is absent or when its location has no owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GreazerTeam
{
    public class ImpactNeutralizerCardController : CardController
    {
        //==============================================================
        // dead control
        //==============================================================

        public ImpactNeutralizerCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            String targetText;

            // The display is built once here, so contractTurnTaker is captured at construction; if
            // LivingPaycheck later changes hands, the shown text keeps the old player.
            Card myContract = FindCard("LivingPaycheck");
            if (myContract != null)
            {
                TurnTaker contractTurnTaker = myContract.Location.OwnerTurnTaker;
                if (contractTurnTaker != null)
                {
                    //set target text display at start of game based on contract card
                    if (contractTurnTaker.DeckDefinition.IsPlural)
                    {
                        // A deck marked plural gets a bare apostrophe, so the text reads like
                        // "Heroes' play area" and not "Heroes's play area".
                        targetText = string.Format("Highest HP target in {0}' play area", contractTurnTaker.Name);
                    }
                    else
                    {
                        targetText = string.Format("Highest HP target in {0}'s play area", contractTurnTaker.Name);
                    }

                    //make show action
                    this.SpecialStringMaker.ShowHighestHP(1, null, cardCriteria: new LinqCardCriteria((c) => c.IsHero && c.IsTarget && c.Location.IsPlayAreaOf(contractTurnTaker), targetText, false));
                }
            }
        }

        //==============================================================
        // start of turn response
        //==============================================================

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger(tt => tt == TurnTaker, StartOfTurnImpactResponse, new TriggerType[] { TriggerType.DealDamage, TriggerType.DestroyCard });
        }

        private IEnumerator StartOfTurnImpactResponse(PhaseChangeAction p)
        {
            //get contract info
            Card myContract = FindCard("LivingPaycheck");
            if (myContract != null)
            {
                // The owner is found again on every trigger, so the damage goes to whoever holds
                // LivingPaycheck at that moment.
                TurnTaker contractTurnTaker = myContract.Location.OwnerTurnTaker;
                //if we know who to attack
                if (contractTurnTaker != null)
                {
                    //damage smth
                    IEnumerator coroutine = DealDamageToHighestHP(Card, 1, (c) => c.Location.IsPlayAreaOf(contractTurnTaker), 5, DamageType.Sonic);
                    // The 5 sonic damage resolves fully before the ongoing is chosen. Its target
                    // criteria checks only the play area, while the display criteria built in the
                    // constructor also requires a hero target.
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }

                    //destroy ongoing
                    String ongoingText;
                    // Applies the same plural rule as the constructor, so the destroy prompt reads
                    // correctly.
                    if (contractTurnTaker.DeckDefinition.IsPlural)
                    {
                        ongoingText = string.Format("ongoings in {0}' play area", contractTurnTaker.Name);
                    }
                    else
                    {
                        ongoingText = string.Format("ongoings in {0}'s play area", contractTurnTaker.Name);
                    }

                    // DecisionMaker chooses one ongoing card in that play area to destroy. The
                    // criteria is built after the damage, from the same contractTurnTaker.
                    coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((c) => c.Location.IsPlayAreaOf(contractTurnTaker) && c.IsOngoing, ongoingText, false));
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
            yield break;
        }
    }
}
