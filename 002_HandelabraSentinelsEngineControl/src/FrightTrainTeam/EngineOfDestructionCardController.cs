/*
 * Makes the villain character card deal 1 more damage, and raises by 1 the first damage it takes
 * each turn. A card property named by FirstTimeDamageDealt records whether that first hit has
 * happened this turn. The trigger condition reads it and the response sets it, so later hits that
 * turn are not increased.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.FrightTrainTeam
{
    public class EngineOfDestructionCardController : CardController
    {
        public EngineOfDestructionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        private const string FirstTimeDamageDealt = nameof(FirstTimeDamageDealt);

        public override System.Collections.IEnumerator Play()
        {
            // The property starts at false when the card enters play, so the first hit after play
            // qualifies.
            SetCardProperty(FirstTimeDamageDealt, false);
            yield return null;
        }

        public override void AddTriggers()
        {
            // Increase damage dealt by the villain character card by 1.
            AddIncreaseDamageTrigger(dd => dd.DamageSource.IsSameCard(this.CharacterCard), 1);

            // The first time the villain character card is dealt damage each turn, increase that damage by 1.
            IncreaseDamageTrigger trigger = new IncreaseDamageTrigger(GameController, dd => dd.Target == CharacterCard && !HasBeenSetToTrueThisTurn(FirstTimeDamageDealt), IncreaseDamageResponse, null, null, GetCardSource());
            AddTrigger(trigger);
        }

        private IEnumerator IncreaseDamageResponse(DealDamageAction dd)
        {
            // The flag is set before the increase. Only real actions mark it, so damage previews
            // do not use up the once-per-turn bonus.
            SetCardPropertyToTrueIfRealAction(FirstTimeDamageDealt);

            IEnumerator e = IncreaseDamage(dd, 1);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }
    }
}
