/*
 * Environment card that strikes once when it enters and then removes itself. Play deals 3 melee
 * damage a single time. The end-of-turn trigger on its own turn destroys it, so the damage never
 * repeats.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.RuinsOfAtlantis
{
    public class HallwayCollapseCardController : CardController
    {
        public HallwayCollapseCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.DestroyThisCardResponse, TriggerType.DestroyCard);
        }

        public override IEnumerator Play()
        {
            //When played, Hallway Collapse deals 3 melee damage to every target
            IEnumerator mgc = this.DealDamage(this.Card, (Card c) => c.IsInPlay, 3, DamageType.Melee);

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
