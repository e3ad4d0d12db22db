/*
 * At the end of its owner's turn, this card deals 2 energy damage to the hero target with the
 * highest HP. The response passed along makes each target dealt that damage unable to deal damage
 * until the start of the next turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.RealmOfDiscord
{
    public class EtherealBondsCardController : CardController
    {
        public EtherealBondsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            this.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => this.DealDamageToHighestHP(Card, 1, (Card c) => c.IsHero, 2, DamageType.Energy, false, false, null, 1, new Func<DealDamageAction, IEnumerator>(this.TargetsDealtDamageCannotDealDamageUntilTheStartOfNextTurnResponse), null, false), TriggerType.DealDamage, null);
        }
    }
}
