using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    /// <summary>
    /// Controls the Citizen Dare card: it boosts its own damage to heroes and responds when
    /// Citizen Truth enters play.
    /// </summary>
    public class CitizenDareCardController : CardController
    {
        private const string CITIZEN_TRUTH_IDENTIFIER = "CitizenTruth";

        // Use this for initialization
        public CitizenDareCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {

            //Increase damage dealt by {Citizen} to hero targets by 1.
            Func<DealDamageAction, bool> dealHeroDamage = (DealDamageAction dealDamage) => dealDamage.Target.IsHero && dealDamage.DamageSource.IsSameCard(this.Card);
            // Only damage dealt by this card to a hero target is increased by 1.
            AddIncreaseDamageTrigger(dealHeroDamage, 1);

            //When a {CitizenTruth} enters its play area, { Citizen} deals each hero target 1 psychic damage and destroy this card.
            Func<CardEntersPlayAction, bool> isCitizenTruthTrigger = (CardEntersPlayAction playCard) => playCard.CardEnteringPlay.Identifier == CITIZEN_TRUTH_IDENTIFIER;
            // This runs after any Citizen Truth enters play, matched only by identifier.
            AddTrigger<CardEntersPlayAction>(isCitizenTruthTrigger, DealDamageAndDestroyResponse, new TriggerType[]{TriggerType.DealDamage, TriggerType.DestroyCard}, TriggerTiming.After);
        }

        /// <summary>
        /// Entering play has no effect of its own.
        /// </summary>
        public override IEnumerator Play()
        {
            yield return null;
        }

        /// <summary>
        /// {Citizen} deals each hero target 1 irreducible psychic damage. Destroy this card.
        /// </summary>
        /// <param name="playCard"></param>
        /// <returns></returns>
        private IEnumerator DealDamageAndDestroyResponse(CardEntersPlayAction playCard)
        {
            //{Citizen} deals each hero 1 psychic damage
            IEnumerator damageE = DealDamage(this.Card, (Card card) => card.IsHero, 1, DamageType.Psychic, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damageE);
            }
            else
            {
                GameController.ExhaustCoroutine(damageE);
            }

            //Destroy this card.
            IEnumerator destroyE = DestroyThisCardResponse(playCard);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyE);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyE);
            }
        }
    }
}
