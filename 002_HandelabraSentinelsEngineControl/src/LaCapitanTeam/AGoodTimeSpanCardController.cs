/*
 * Shields the villain character card from hits of 3 or more damage dealt by another target. The
 * hit is cancelled. When the action is real, the attacking card takes 2 energy damage from the
 * character card and this card then destroys itself, so it absorbs one real hit.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitanTeam
{
    public class AGoodTimeSpanCardController : CardController
    {
        public AGoodTimeSpanCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }
        public override void AddTriggers()
        {
            // Fires before damage lands, and only when three things hold: the character card is
            // the target, the amount is at least 3, and the source is a target other than the
            // character card. A 2-damage hit passes through untouched; a 3-damage hit from a hero
            // is cancelled.
            this.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Target == CharacterCard && dd.Amount>=3 && dd.DamageSource.IsTarget&& dd.DamageSource.Card != CharacterCard, 
                PreventDamageResponse, new TriggerType[] { TriggerType.WouldBeDealtDamage, TriggerType.CancelAction, TriggerType.DealDamage,TriggerType.DestroyCard  }, TriggerTiming.Before);
        }
        private IEnumerator PreventDamageResponse (DealDamageAction dd)
        {

            //prevent damage
            var cancel = CancelAction(dd);
            // Each step either yields to the Unity scheduler or is run to completion with
            // ExhaustCoroutine, so the cancel finishes before any retaliation starts.
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(cancel);
            }
            else
            {
                this.GameController.ExhaustCoroutine(cancel);
                yield return null;
            }
            //damage source gets dealt 2 damage
            if (!dd.IsPretend)
            {
                // Reached only for real damage, so a pretend (preview) action gets just the
                // cancel. The source card is checked again for null and target status before it is
                // hit back.
                if (dd.DamageSource.Card != null)
                {
                    if (dd.DamageSource.Card.IsTarget)
                    {
                        var deal = DealDamage(CharacterCard,dd.DamageSource.Card, 2, DamageType.Energy);
                        if (this.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(deal);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(deal);
                            yield return null;
                        }
                    }

                }
                // Destruction runs even when the source could not be hit back, so each real
                // prevented hit uses up this card.
                var destroy = DestroyCard(this.Card);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(destroy);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(destroy);
                    yield return null;
                }

            }





        }






    }
}
