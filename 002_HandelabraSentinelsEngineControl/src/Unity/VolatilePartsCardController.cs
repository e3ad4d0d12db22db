/*
 * Ongoing card that reacts after a mechanical golem is destroyed by having the hero's character
 * card deal 2 fire damage to the non-hero target with the lowest HP.
 */
using System;
using System.Collections;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class VolatilePartsCardController : CardController
    {
        public VolatilePartsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows which non-hero target currently has the lowest HP, which is the one the
            // trigger will hit.
            base.SpecialStringMaker.ShowNonHeroTargetWithLowestHP(1, 1);
        }

        public override void AddTriggers()
        {
            // Also matches a flipped card whose definition lists the "mechanical golem" keyword
            // when the destroy keeps it out of the trash. WasCardDestroyed filters out
            // destructions that did not happen.
            Func<DestroyCardAction, bool> cardCriteria = (DestroyCardAction d) => (d.CardToDestroy.Card.IsMechanicalGolem || (d.PreventMoveToTrash && d.CardToDestroy.Card.IsFlipped && d.CardToDestroy.Card.Definition.Keywords.Contains("mechanical golem"))) && d.WasCardDestroyed;
            // The timing is After, so the damage follows a completed destruction rather than an
            // attempt.
            this.AddTrigger<DestroyCardAction>(cardCriteria, new Func<DestroyCardAction, IEnumerator>(this.DealDamageResponse), TriggerType.DealDamage, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
        }

        private IEnumerator DealDamageResponse(DestroyCardAction destroy)
        {
            // Targets exclude heroes. The 1 picks the single lowest-HP candidate, and the damage
            // is a fixed 2 fire from CharacterCard.
            IEnumerator coroutine = this.DealDamageToLowestHP(this.CharacterCard, 1, (Card c) => !c.IsHero, 2, DamageType.Fire, false, false, null, 1, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
