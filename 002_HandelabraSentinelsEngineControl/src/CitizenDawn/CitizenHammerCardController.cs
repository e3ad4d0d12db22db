/*
 * Shows a Citizen card whose only effect is an end-of-turn trigger: when its owner's turn ends,
 * this card deals 3 fire damage to the cards matched by IsHero. Playing it does nothing at once,
 * and CitizenAnvil can put it back into play from the trash.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class CitizenHammerCardController : CardController
    {
        public CitizenHammerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => DealDamageResponse(p), TriggerType.DealDamage);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // The source is this card, not the character card, so CitizenHammer itself is the
            // damage source, and each matched hero takes 3.
            IEnumerator dealDamageE = DealDamage(base.Card, (Card c) => c.IsHero, 3, DamageType.Fire);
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
