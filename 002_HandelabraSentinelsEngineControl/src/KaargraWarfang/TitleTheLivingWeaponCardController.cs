/*
 * Grants this title when a target is destroyed by an innate power, whether the power destroys it
 * directly or through the damage it dealt. Once the title is placed, damage that the holding card
 * deals through its own innate powers gets 2 more. The recipient is the card that owns that power,
 * and if no power is found it is the card behind the destroy action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class TitleTheLivingWeaponCardController : TitleCardController<DestroyCardAction>
    {
        public TitleTheLivingWeaponCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            GameActionCriteria = (DestroyCardAction d) => d.CardToDestroy.Card.IsTarget && d.WasCardDestroyed && WasDestroyedByInnatePower(d);
            // The branch order follows WasDestroyedByInnatePower, so the card credited is the one
            // whose power did the destroying.
            TitleGrantedToWhom = (DestroyCardAction action, List<Card> list) =>
            {
                if (action.CardSource.PowerSource != null)
                {
                    list.Add(action.CardSource.PowerSource.CardSource.Card);
                }
                else if (action.ActionSource is DealDamageAction && action.ActionSource.CardSource.PowerSource != null)
                {
                    list.Add(action.ActionSource.CardSource.PowerSource.CardSource.Card);
                }
                else
                {
                    list.Add(action.CardSource.Card);
                }
                return DoNothing();
            };
        }

        /// <summary>
        /// Checks the destroy action's own power first, then looks one level up to a
        /// DealDamageAction that caused the destruction. It returns false when neither one carries
        /// a power.
        /// </summary>
        protected bool WasDestroyedByInnatePower(DestroyCardAction d)
        {
            if (d.CardSource != null && d.CardSource.PowerSource != null)
            {
                return d.CardSource.PowerSource.IsInnatePower;
            }
            else if (d.ActionSource is DealDamageAction && (d.ActionSource as DealDamageAction).CardSource != null)
            {
                var dd = d.ActionSource as DealDamageAction;
                if (dd.CardSource != null && dd.CardSource.PowerSource != null)
                {
                    return dd.CardSource.PowerSource.IsInnatePower;
                }
            }
            return false;
        }

        protected override void AddTitleGrantedTriggers()
        {
            // The innate power can sit on the damage's own card source. If that has none, any
            // associated card source works whose power belongs to the card below and is innate.
            // Damage with no card source never qualifies.
            Func<DealDamageAction, bool> damageCriteria = (DealDamageAction dd) => dd.DamageSource.IsSameCard(GetCardThisCardIsBelow()) && (dd.CardSource != null && (dd.CardSource.PowerSource != null ? dd.CardSource.PowerSource.IsInnatePower : (from acs in dd.CardSource.AssociatedCardSources where acs.PowerSource != null select acs.PowerSource).Any((Power a) => a.CardController.Card == GetCardThisCardIsBelow() && a.IsInnatePower)));
            AddIncreaseDamageTrigger(damageCriteria, 2);
        }
    }
}
