/*
 * Grants a title to the side whose card destroyed a target, then lets the title holder finish off
 * targets that its damage leaves at 3 HP or less.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
	public class TitleDeathCallerCardController : TitleCardController<DestroyCardAction>
	{
		public TitleDeathCallerCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
            // A destruction qualifies when a target is actually destroyed by a card other than
            // itself, with no ActionSource and with a card source that has a ResponsibleTarget.
            GameActionCriteria = (DestroyCardAction d) => d.WasCardDestroyed && d.CardToDestroy.Card.IsTarget && d.ActionSource == null && d.CardSource != null && d.CardSource.Card != d.CardToDestroy.Card && d.CardSource.Card.ResponsibleTarget != null;
            TitleGrantedToWhom = delegate(DestroyCardAction action, List<Card> list)
            {
                //If the destroying card is not a target and belongs to a hero with multiple character cards...
                Card playingcard = action.CardSource.Card;
                TurnTaker tt = action.CardSource.Card.Owner;
                if (!playingcard.IsTarget && tt.IsHero && tt.HasMultipleCharacterCards)
                {
                    // ...grant the title to all of that hero's character cards, otherwise to the responsible target.
                    list.AddRange(tt.CharacterCards);
                }
                else
                {
                    Card owner = action.CardSource.Card.ResponsibleTarget;
                    list.Add(owner);
                }
                // No choice is made here, so an empty coroutine is returned.
                return DoNothing();
            };
		}

        protected override void AddTitleGrantedTriggers()
        {
            // Fires after the holder's damage lands. For example, a target at 5 HP that takes 2 is
            // left at 3 and destroyed, while one left at 4 survives. Targets that are already
            // going to be destroyed are skipped.
            AddTrigger((DealDamageAction dd) => dd.DidDealDamage && dd.DamageSource.IsSameCard(GetCardThisCardIsBelow()) && dd.Target.HitPoints.HasValue && dd.Target.HitPoints.Value <= 3 && !WillBeDestroyed(dd.Target), dd => DestroyCard(dd.Target, false, responsibleCard: GetCardThisCardIsBelow()), TriggerType.DestroyCard, TriggerTiming.After);
        }

	}
}
