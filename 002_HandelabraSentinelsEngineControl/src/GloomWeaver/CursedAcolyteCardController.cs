using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    public class CursedAcolyteCardController : CardController
    {
        public CursedAcolyteCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //"At the end of your turn, this card deals each hero {H - 2} fire and {H - 2} infernal damage."
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, DealMuchDamageResponse, TriggerType.DealDamage, null);
        }

        /// <summary>
        /// Two separate instances hit each hero, so each is reduced or prevented on its own; with H
        /// = 4 that is 2 fire and 2 infernal.
        /// </summary>
        private IEnumerator DealMuchDamageResponse(PhaseChangeAction action)
        {
            //Make a list of two DealDamage actions (one fire, one infernal)
            List<DealDamageAction> damageInstances = new List<DealDamageAction>();
            damageInstances.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, base.Card), null, H-2, DamageType.Fire));
            damageInstances.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, base.Card), null, H-2, DamageType.Infernal));
            // Only cards matching IsHero are hit.
            IEnumerator coroutine = DealMultipleInstancesOfDamage(damageInstances, (Card c) => c.IsHero); //this card deals each hero those two instances of damage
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
