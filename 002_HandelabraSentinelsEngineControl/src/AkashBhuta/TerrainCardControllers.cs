using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels;

namespace Handelabra.Sentinels.Engine.Controller.AkashBhuta
{
    public class LivingRockslideCardController : CardController
    {
        public LivingRockslideCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            //At the end of its turn this card deals all non-villain targets {H - 2} projectile damage.
            AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, base.Card, (Card c) => !c.IsVillain, TargetType.All, this.H - 2, DamageType.Projectile, false, false, 1, 1);
            //When Living Rockslide is destroyed, Akash Bhuta deals itself 10 Energy damage.
            AddWhenDestroyedTrigger((DestroyCardAction p) => this.DealDamage(this.CharacterCard, this.CharacterCard, 10, DamageType.Energy), TriggerType.DealDamage);
        }
    }


    public class MountainousCarapaceCardController : CardController
    {
        public MountainousCarapaceCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            //This card reduces damage dealt to Akash Bhuta by 1.
            this.AddReduceDamageTrigger((Card c) => c == CharacterCard, 1);
            //When this card is destroyed, Akash Bhuta deals itself 11 Energy damage.
            this.AddWhenDestroyedTrigger((DestroyCardAction p) => this.DealDamage(this.CharacterCard, this.CharacterCard, 11, DamageType.Energy), TriggerType.DealDamage);
        }
    }


    public class AlliesOfTheEarthCardController : CardController
    {
        public AlliesOfTheEarthCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            //Whenever an Environment target enters play, Akash Bhuta regains HP equal to that target's HP.
            AddTargetEntersPlayTrigger((Card c) => c.IsEnvironment, (Card c) => GainHP(CharacterCard, c.HitPoints.Value), TriggerType.GainHP, TriggerTiming.After);
        }
    }

}
