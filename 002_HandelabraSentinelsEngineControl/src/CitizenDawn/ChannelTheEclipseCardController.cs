/*
 * Shows an ongoing card whose play does nothing by itself; all of its effect comes from two
 * triggers on its owner's turns. At the end of each such turn the owner's character card deals
 * itself 2 cold damage. At the start of the turn a base-class response named
 * PlayTheTopCardOfTheVillainDeckResponse runs.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class ChannelTheEclipseCardController : CardController
    {
        public ChannelTheEclipseCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        /// <summary>
        /// Both triggers fire only when tt is this card's own TurnTaker, so the card is idle on
        /// other players' turns.
        /// </summary>
        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => ReceiveDamageResponse(p), TriggerType.DealDamage);
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => PlayTheTopCardOfTheVillainDeckResponse(p), TriggerType.PlayCard);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        private IEnumerator ReceiveDamageResponse(PhaseChangeAction phaseChange)
        {
            // Source and target are both CharacterCard, so the character takes its own 2 cold
            // damage once per end of turn.
            IEnumerator dealDamageE = DealDamage(CharacterCard, CharacterCard, 2, DamageType.Cold);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
        }
    }
}
