using System;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{

    /// <summary>
    /// Crew that is immune to melee, destroys a hero ongoing or equipment card each end of turn and
    /// plays a villain card each start of turn.
    /// </summary>
    public class TheAmazingMableCardController : CardController
    {
        public TheAmazingMableCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Mable is immune to melee damage.
            AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == Card && dd.DamageType == DamageType.Melee);

            // At the end of your turn, destroy a hero ongoing or equipment.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => this.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || base.IsEquipment(c)), "hero ongoing or equipment"), false, null), TriggerType.DestroyCard, null);
            
            // At the start of your turn, play the top card of the Villain deck.
            base.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.PlayTheTopCardOfTheVillainDeckWithMessageResponse), TriggerType.PlayCard);
        }
    }
}
