/*
 * At the start of its owner's turn, has the character card deal H + 1 energy damage to the one
 * hero target with the highest HP. AddTriggers calls the base first, so the seven-damage
 * self-destruction from ComponentCardController stays in force. Playing the card has no immediate
 * effect of its own.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Omnitron
{
    public class DisintegrationRayCardController : ComponentCardController
    {
        public DisintegrationRayCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Displays the current highest-HP hero target, matching the trigger's choice of
            // target.
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            base.AddTriggers();

            // At the start of Omnitron's turn, Omnitron deals the hero target with the highest HP H + 1 energy damage.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Nothing happens if the character card has left play or lost its game text. Example:
            // with H = 3, the target takes 4.
            if (CharacterCard.IsInPlayAndHasGameText)
            {
                IEnumerator coroutine = DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, H + 1, DamageType.Energy);

                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
