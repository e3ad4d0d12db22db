/*
 * Whenever a hero card deals non-zero damage, the damage is redirected to the hero target with the
 * highest HP. After any damage action that carries a modifier from this card, the card destroys
 * itself and then plays the top card of its owner's deck. The two triggers are linked only through
 * the damage action's modifier list.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MissInformationTeam
{
    public class HeroesUnalliedCardController : CardController
    {
        public HeroesUnalliedCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            // A non-null source card is required, so damage without a source card is ignored; zero
            // amounts are skipped too.
            Func<DealDamageAction, bool> criteria = (DealDamageAction dd) => dd.DamageSource.Card != null && dd.DamageSource.Card.IsHero && dd.Amount != 0;
            AddTrigger<DealDamageAction>(criteria, (DealDamageAction dd) => this.RedirectDamage(dd, TargetType.HighestHP, (Card c) => c.IsHero, 1), TriggerType.RedirectDamage, TriggerTiming.Before);
            // Fires after a damage action that carries a modifier whose card source is this
            // controller.
            AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.DamageModifiers.Any((ModifyDealDamageAction dm) => dm.CardSource != null && dm.CardSource.CardController == this), HeroDamageDestroyResponse, new TriggerType[] { TriggerType.DestroyCard, TriggerType.PlayCard }, TriggerTiming.After);
        }

        private IEnumerator HeroDamageDestroyResponse(DealDamageAction dd)
        {
            // Acts only when the action is real, not during a preview pass.
            if(this.IsRealAction())
            {
                IEnumerator destroy = base.DestroyCard(Card);
                IEnumerator play = base.PlayTopCardOfDeck(this.TurnTakerController);

                // The play enumerator is built before destruction but runs only after this card is
                // destroyed, so the top card is played once this card has left play.
                this.AddAfterDestroyedAction((GameAction a) => play);

                yield return this.GameController.StartCoroutine(destroy);
            }
        }
    }
}
