/*
 * Partner of CitizenAssault. At the end of its owner's turn it deals 3 energy damage to the one
 * hero target with the highest HP. Any damage it deals is increased by 2 while a card with
 * identifier CitizenAssault is in play and not under another card. The constructor's special
 * string shows which hero target currently has the highest HP.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class CitizenBatteryCardController : CardController
    {
        /// <summary>
        /// Identifier checked by the boost trigger; it must match the partner card's identifier
        /// exactly.
        /// </summary>
        private readonly string CITIZEN_ASSAULT_IDENTIFIER = "CitizenAssault";


        public CitizenBatteryCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker turnTaker) => turnTaker == base.TurnTaker, (PhaseChangeAction phaseChange) => this.DealDamageResponse(phaseChange), TriggerType.DealDamage);

            // Before timing lets the +2 apply to the pending action; with CitizenAssault out, the
            // end-of-turn hit becomes 3 + 2 = 5.
            AddTrigger<DealDamageAction>((DealDamageAction d) => d.DamageSource.IsSameCard(Card) && this.GameController.IsCardInPlayAndNotUnderCard(CITIZEN_ASSAULT_IDENTIFIER), (DealDamageAction dealDamage) => this.IncreaseDamageResponse(dealDamage), TriggerType.IncreaseDamage, TriggerTiming.Before);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Passing 1 picks a single target, the top-ranked by HP among cards matching IsHero,
            // and this card is the damage source.
            IEnumerator damage = DealDamageToHighestHP(Card, 1, (Card c) => c.IsHero, 3, DamageType.Energy);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damage);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damage);
                yield return null;
            }
        }

        private IEnumerator IncreaseDamageResponse(DealDamageAction dealDamage)
        {
            IEnumerator increaseE = IncreaseDamage(dealDamage, 2, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(increaseE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(increaseE);
                yield return null;
            }
        }
    }
}
