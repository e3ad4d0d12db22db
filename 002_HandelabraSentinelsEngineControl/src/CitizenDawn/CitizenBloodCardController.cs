using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    /// <summary>
    /// Controls the Citizen Blood card: it hits the weakest hero target at the end of its own turn,
    /// and more widely when the linked Citizen cards are in play.
    /// </summary>
    public class CitizenBloodCardController : CardController
    {
        /// <summary>
        /// Identifiers are compared against the cards in play, so they must match the card
        /// definitions exactly.
        /// </summary>
        private string CITIZEN_SWEAT_IDENTIFIER = "CitizenSweat";
        private string CITIZEN_TEARS_IDENTIFIER = "CitizenTears";

        // Use this for initialization
        public CitizenBloodCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // This shows the player which hero target is currently lowest, and so which one the
            // end-of-turn hit will land on.
            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);
        }

        /// <summary>
        /// The increase trigger looks at every damage action, but it only applies to damage from
        /// this card while Citizen Tears is in play and not under another card.
        /// </summary>
        public override void AddTriggers()
        {

            //At the end of turn, {Citizen} deals 1 hero target with the lowest HP 1 melee damage.
            AddEndOfTurnTrigger((TurnTaker tt) => (tt == this.TurnTaker), DealDamageResponse, TriggerType.DealDamage);

            //If {CitizenTears} is in play, increase damage dealt by {Citizen} by 1.
            AddTrigger((DealDamageAction dealDamage) => dealDamage.DamageSource.IsSameCard(this.Card) && GameController.IsCardInPlayAndNotUnderCard(CITIZEN_TEARS_IDENTIFIER), IncreaseDamageResponse, TriggerType.IncreaseDamage, TriggerTiming.Before);
        }

        /// <summary>
        /// Entering play has no effect of its own; everything this card does comes from its
        /// triggers.
        /// </summary>
        public override IEnumerator Play()
        {
            yield return null;
        }

        /// <summary>
        /// At the end of turn, {Citizen} deals 1 hero target with the lowest HP 1 melee damage.
        /// </summary>
        /// <param name="phaseChange"></param>
        /// <returns></returns>
        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Hits 1 target for 1 damage. With Citizen Tears in play, the increase trigger raises
            // this to 2.
            IEnumerator damage = DealDamageToLowestHP(this.Card, 1, (Card c) => c.IsHero, 1, DamageType.Melee);
            // Each step is either yielded for the Unity coroutine runner or run to completion, so
            // the steps keep their order in both modes.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damage);
            }
            else
            {
                GameController.ExhaustCoroutine(damage);
            }

            //If {CitizenSweat} is in play, {Citizen} deals each hero 1 melee damage.
            if (GameController.IsCardInPlayAndNotUnderCard(CITIZEN_SWEAT_IDENTIFIER))
            {
                // The message comes before the damage so that players see why the extra hit
                // happens.
                IEnumerator message = GameController.SendMessageAction("Citizen Sweat is in play, so Citizen Blood deals each hero 1 melee damage.", Priority.Medium, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                }


                // This targets every hero card, not only the lowest one. The hit is reducible and
                // is also raised by the Tears trigger.
                IEnumerator dealDamageE = DealDamage(Card, (card) => card.IsHero, 1, DamageType.Melee, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(dealDamageE);
                }
                else
                {
                    GameController.ExhaustCoroutine(dealDamageE);
                }
            }
        }

        /// <summary>
        /// If {CitizenTears} is in play, increase damage dealt by {Citizen} by 1.
        /// </summary>
        /// <param name="dealDamage"></param>
        /// <returns></returns>
        private IEnumerator IncreaseDamageResponse(DealDamageAction dealDamage)
        {
            //Increase damage dealt by {Citizen} by 1.
            IEnumerator increaseE = IncreaseDamage(dealDamage, 1);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(increaseE);
            }
            else
            {
                GameController.ExhaustCoroutine(increaseE);
            }
        }
    }
}
