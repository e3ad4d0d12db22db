/*
 * Gives a villain card an end-of-turn attack. At the end of its own turn it finds the hero target
 * with the lowest HP and deals it two separate hits, 2 energy and 2 psychic. The constructor's
 * special string shows players which hero target currently has the lowest HP.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Infinitor
{
    public class LambentReaperCardController : CardController
    {
        public LambentReaperCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithLowestHP();
        }
        public override void AddTriggers()
        {
            // At the end of the villain turn, deal 1 hero target with the lowest HP 2 energy damage and 2 psychic damage.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (p) => DealDamageResponse(p), TriggerType.DealDamage);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            List<DealDamageAction> damageInfo = new List<DealDamageAction>();
            // Both actions are built with a null target. They describe the planned damage rather
            // than a hit on a chosen card, and are handed first to the lowest-HP search and then
            // to the damage call.
            damageInfo.Add(new DealDamageAction(GetCardSource(), new DamageSource(this.GameController, base.Card), null, 2, DamageType.Energy));
            damageInfo.Add(new DealDamageAction(GetCardSource(), new DamageSource(this.GameController, base.Card), null, 2, DamageType.Psychic));

            List<Card> storedResults = new List<Card>();
            IEnumerator coroutine = FindTargetWithLowestHitPoints(1, (Card c) => c.IsHero, storedResults, damageInfo);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }

            // If no hero target was found, the method ends without dealing damage; otherwise both
            // instances go only to the stored card.
            if (storedResults.Count() > 0)
            {
                coroutine = DealMultipleInstancesOfDamage(damageInfo, (Card c) => storedResults.Contains(c));
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
            }
        }
    }
}
