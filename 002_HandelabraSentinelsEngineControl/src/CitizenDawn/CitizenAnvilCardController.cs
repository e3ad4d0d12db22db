/*
 * Makes Citizen cards 1 damage harder to hurt while this card is in play, and adds an end-of-turn
 * trigger that recovers a partner card from the trash.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class CitizenAnvilCardController : CardController
    {
        public CitizenAnvilCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            // The predicate matches any card with IsCitizen, whoever owns it; for example, 3
            // damage to a Citizen becomes 2.
            AddReduceDamageTrigger((Card c) => c.IsCitizen, 1);
            // At the end of your turn, if there is a card named {CitizenHammer} in your trash, put it into play.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction phaseChange) => PutIntoPlayResponse(phaseChange), TriggerType.PlayCard);
        }

        private IEnumerator PutIntoPlayResponse(PhaseChangeAction phaseChange)
        {
            // Only this turn taker's trash is searched, so a CitizenHammer elsewhere is not
            // touched, and the identifier string must match exactly.
            IEnumerator putIntoPlay = PlayCardFromLocation(TurnTaker.Trash, "CitizenHammer", true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(putIntoPlay);
            }
            else
            {
                base.GameController.ExhaustCoroutine(putIntoPlay);
            }
        }
    }
}
