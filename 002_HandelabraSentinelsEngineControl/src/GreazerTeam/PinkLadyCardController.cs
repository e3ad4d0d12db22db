/*
 * Card that ignores melee damage aimed at itself. At the end of its owner's turn it deals 2
 * projectile and then 2 energy damage to the cards in the play area of whoever owns the
 * LivingPaycheck card. When that card cannot be found, the constructor shows nothing and the
 * end-of-turn response deals no damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GreazerTeam
{
    public class PinkLadyCardController : CardController
    {
        //==============================================================
        // dead control
        //==============================================================

        public PinkLadyCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows the targets at the location of the LivingPaycheck card, but only if that card
            // exists when this controller is built.
            Card myContract = FindCard("LivingPaycheck");
            if (myContract != null)
            {
                //targets at the contract card's location
                SpecialStringMaker.ShowListOfCardsAtLocationOfCard(
                    myContract, new LinqCardCriteria(c => c.IsTarget, "target", false), null);
            }
            
        }


        //==============================================================
        // stay sane
        //==============================================================

        public override void AddTriggers()
        {
            //doesn't take Melee damage
            AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == Card && dd.DamageType == DamageType.Melee);

            //end of turn response
            base.AddEndOfTurnTrigger(tt => tt == TurnTaker, EndOfTurnLadyResponse, TriggerType.DealDamage);
        }

        private IEnumerator EndOfTurnLadyResponse(PhaseChangeAction p)
        {
            //make copies of damage actions to use
            List<DealDamageAction> dealDamageInfo = new List<DealDamageAction>();
            // These are targetless templates. They are built before the contract check and go
            // unused when no contract owner is found.
            dealDamageInfo.Add(new DealDamageAction(GetCardSource(), new DamageSource(this.GameController, Card), null, 2, DamageType.Projectile));
            dealDamageInfo.Add(new DealDamageAction(GetCardSource(), new DamageSource(this.GameController, Card), null, 2, DamageType.Energy));

            //create card critiera
            Card myContract = FindCard("LivingPaycheck");
            if (myContract != null)
            {
                // The owner is read on every end-of-turn trigger, so the damage follows the
                // current holder of LivingPaycheck.
                TurnTaker contractTurnTaker = myContract.Location.OwnerTurnTaker;
                if (contractTurnTaker != null)
                {
                    // Matches every card in that play area, so each target there receives 2
                    // projectile and then 2 energy damage, 4 in all before any modifiers.
                    Func<Card, bool> isInMyPlayArea = (Card c) => c.Location.IsPlayAreaOf(contractTurnTaker);

                    IEnumerator coroutine = DealMultipleInstancesOfDamage(dealDamageInfo, isInMyPlayArea);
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
