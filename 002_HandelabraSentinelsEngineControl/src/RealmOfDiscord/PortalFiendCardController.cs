/*
 * At the start of its owner's turn, this card deals psychic damage to the non-environment target
 * ranked 2 by highest HP, matching the (2, 1) hint. The amount is the number of cards in this turn
 * taker's trash; five cards in the trash means 5 damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.RealmOfDiscord
{
    public class PortalFiendCardController : CardController
    {
        public PortalFiendCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNonEnvironmentTargetWithHighestHP(2, 1);
            SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Trash);
        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger(tt => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // A function rather than a fixed number, so the count reflects the trash when the
            // amount is read.
            Func<Card, int?> amount = (Card card) => TurnTaker.Trash.Cards.Count();
            IEnumerator dealDamageE = DealDamageToHighestHP(Card, 2, (Card card) => !card.IsEnvironment, amount, DamageType.Psychic);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
        }
    }
}
