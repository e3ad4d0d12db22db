using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Tachyon
{
    /// <summary>
    /// Ongoing card that can redirect one big hit on Tachyon and is then destroyed.
    /// </summary>
    public class SynapticInterruptionCardController : CardController
    {
        public SynapticInterruptionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        /// <summary>
        /// Only damage increases or reductions count as conditions for a redirect.
        /// </summary>
        public override bool IsActionConditionForRedirect(GameAction action)
        {
            if (!(action is IncreaseDamageAction))
            {
                return action is ReduceDamageAction;
            }
            else
            {
                return true;
            }
        }

        public override void AddTriggers()
        {
            // Runs before any damage of 3 or more to the character card during Tachyon's turn; the amount
            // is read before the damage resolves.
            AddTrigger(
                (DealDamageAction dealDamage) => dealDamage.Target == CharacterCard && dealDamage.Amount >= 3 && Game.ActiveTurnTaker == TurnTaker,
                RedirectAndDestroyResponse,
                TriggerType.RedirectDamage,
                TriggerTiming.Before,
                ActionDescription.Unspecified,
                false,
                true,
                true
            );
        }

        /// <summary>
        /// Redirect is optional; the card is destroyed only if a target was actually chosen.
        /// </summary>
        private IEnumerator RedirectAndDestroyResponse(DealDamageAction dealDamageAction)
        {
            // “The next time Tachyon would be dealt 3 or more damage during their turn, 
            // you may redirect that damage to another target. If you do, destroy this card.”

            List<SelectCardDecision> storedResults = new List<SelectCardDecision>();

            IEnumerator e = SelectTargetAndRedirectDamage(dealDamageAction, null, true, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            // A declined or incomplete choice leaves the card in play for the next big hit.
            if (storedResults.Any((SelectCardDecision d) => d.Completed && d.SelectedCard != null))
            {
                // If you do, destroy this card.
                e = DestroyCard(Card);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(e);
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
        }

    }
}
