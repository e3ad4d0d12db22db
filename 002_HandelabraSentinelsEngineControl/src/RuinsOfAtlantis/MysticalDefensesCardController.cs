/*
 * Environment card whose Play does nothing; one trigger does all the work. At the end of each of
 * its own turns, it deals 2 energy damage to every non-environment card. Nothing in this class
 * removes it, so the damage repeats on each of its turns while it stays in play.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.RuinsOfAtlantis
{
    public class MysticalDefensesCardController : CardController
    {
        public MysticalDefensesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.DealDamageResponse, TriggerType.DealDamage);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            //Deal 2 energy damage to each non-environment target
            IEnumerator mgc = this.DealDamage(this.Card, (Card c) => !c.IsEnvironment, 2, DamageType.Energy);
            
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(mgc);
            }
            else
            {
                base.GameController.ExhaustCoroutine(mgc);
                yield return null;
            }
            
            yield break;
        }

    }
}
