/*
 * Card that, when played, puts the card with identifier RodOfAnubis into play from this deck or
 * trash. At the end of its owner's turn, it deals 2 infernal damage to the non-environment target
 * with the second lowest HP.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TombOfAnubis
{
    public class ShamiseCardController : CardController
    {
        /// <summary>
        /// The display uses rank 2 and count 1, so it shows the same target the end-of-turn damage
        /// will hit.
        /// </summary>
        public ShamiseCardController(Card card, TurnTakerController turnTakerController) : base (card, turnTakerController)
        {
            //display lowest hp target
            this.SpecialStringMaker.ShowNonEnvironmentTargetWithLowestHP(2, 1);
        }

        /// <summary>
        /// Identifier that Play searches for in both the deck and the trash.
        /// </summary>
        private string ROD_OF_ANUBIS = "RodOfAnubis";
        public override IEnumerator Play()
        {
            //Play Rod of Anubis from your deck or trash
            {
                
                // The deck and trash are both passed as locations to search, and the trailing
                // flags go to the engine as they stand.
                IEnumerator playCoroutine = this.PlayCardFromLocations(new Location[]
                {
                        base.TurnTaker.Deck,
                        base.TurnTaker.Trash
                }, ROD_OF_ANUBIS, true, null, false, true, true);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(playCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(playCoroutine);
                }
                playCoroutine = null;
            }
            
            yield return null;
        }

        public override void AddTriggers()
        {
            //At the end of your turn, Shamise deals the non-environment target with the second lowest HP 2 infernal damage.
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, this.DealDamageResponse, TriggerType.DealDamage, null);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Asks for rank 2 from the lowest, one target, and 2 infernal damage. For example,
            // with non-environment targets at 3, 7 and 12 HP, the one at 7 HP is hit.
            IEnumerator damage = this.DealDamageToLowestHP(base.Card, 2, (Card card) => !card.IsEnvironment, 2, DamageType.Infernal, false, false, null, 1);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damage);
            }
            else
            {
                GameController.ExhaustCoroutine(damage);
            }

            yield break;
        }

    }
}
