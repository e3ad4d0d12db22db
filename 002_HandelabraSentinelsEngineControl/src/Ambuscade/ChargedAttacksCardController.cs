/*
 * Implements a card that adds 1 to damage from Ambuscade's character card and makes her damage
 * every target whenever a Device is destroyed.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public class ChargedAttacksCardController : CardController
    {
        public ChargedAttacksCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        public override void AddTriggers()
        {
            // Increase damage dealt by Ambuscade by 1.
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), 1);

            // Whenever a Device is destroyed, Ambuscade deals each target 2 energy damage.
            Func<DestroyCardAction, bool> deviceDestroyedCriteria = (DestroyCardAction d) => d.CardToDestroy.Card.IsDevice && d.WasCardDestroyed;
            // The trigger runs After the action and needs WasCardDestroyed, so a destruction that
            // was attempted but did not happen deals no damage.
            AddTrigger<DestroyCardAction>(deviceDestroyedCriteria, DealDamageEverywhereResponse, TriggerType.DealDamage, TriggerTiming.After);
        }

        private IEnumerator DealDamageEverywhereResponse(DestroyCardAction destroyCard)
        {
            // The criterion c => true hits every target, including villain targets and Ambuscade
            // herself. Because the source is her character card, this card's own +1 applies, so
            // each target takes 3 energy damage.
            IEnumerator coroutine = DealDamage(CharacterCard, c => true, 2, DamageType.Energy);
            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
