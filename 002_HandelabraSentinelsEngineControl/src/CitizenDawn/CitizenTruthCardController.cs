using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    /// <summary>
    /// Controls the Citizen Truth card: it is immune to damage and responds when Citizen Dare
    /// enters play.
    /// </summary>
    public class CitizenTruthCardController : CardController
    {
        private const string CITIZEN_DARE_IDENTIFIER = "CitizenDare";

        // Use this for initialization
        public CitizenTruthCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            //Hero with highest HP.
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        /// <summary>
        /// The immunity trigger covers only this card, so other villain targets
        /// can still be damaged.
        /// </summary>
        public override void AddTriggers()
        {

            //‘{CitizenTruth}’ is immune to all damage.
            AddTrigger((DealDamageAction dealDamage) => dealDamage.Target == Card, ImmuneToDamageResponse, TriggerType.ImmuneToDamage, TriggerTiming.Before);


            //Reduce all damage from {CitizenTruth} by 1.
            AddReduceDamageTrigger((Card c) => c == this.Card, 1);


            //When any {CitizenDare} enters its play area, { Citizen} deals the hero target with the highest HP 3 melee damage.
            Func<CardEntersPlayAction, bool> isCitizenDareTrigger = (CardEntersPlayAction playCard) => playCard.CardEnteringPlay.Identifier == CITIZEN_DARE_IDENTIFIER;
            // This runs after any Citizen Dare enters play, matched only by identifier.
            AddTrigger<CardEntersPlayAction>(isCitizenDareTrigger, DealDamageAndDestroyResponse, new TriggerType[] { TriggerType.DealDamage, TriggerType.DestroyCard }, TriggerTiming.After);

        }

        /// <summary>
        /// Entering play has no effect of its own.
        /// </summary>
        public override IEnumerator Play()
        {
            yield return null;
        }

        /// <summary>
        /// “{CitizenTruth}” is immune to all damage. {Citizen} deals the hero target with the highest HP 3 melee damage. Destroy this card.
        /// </summary>
        /// <param name="playCard"></param>
        /// <returns></returns>
        private IEnumerator DealDamageAndDestroyResponse(CardEntersPlayAction playCard)
        {
            //{Citizen} deals the hero target with the highest HP 3 melee damage.
            IEnumerator damage = DealDamageToHighestHP(this.Card, 1, (Card c) => c.IsHero, 3, DamageType.Melee, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damage);
            }
            else
            {
                GameController.ExhaustCoroutine(damage);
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
