/*
 * Environment card that, at the end of each of its own turns, deals 5 melee damage to the
 * non-environment target with the lowest HP. The constructor shows that same target to players, so
 * they can see who will be hit next.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.RuinsOfAtlantis
{
    public class TheKrakenCardController : CardController
    {
        public TheKrakenCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNonEnvironmentTargetWithLowestHP();
        }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.DealDamageResponse, TriggerType.DealDamage);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Only one card is hit. Environment cards are filtered out even if one of them has
            // lower HP.
            IEnumerator mgc = this.DealDamageToLowestHP(this.Card, 1, (Card c) => !c.IsEnvironment, 5, DamageType.Melee);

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
