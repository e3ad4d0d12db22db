using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Linq;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    public class StrengthOfTheGraveCardController : CardController
    {
        public StrengthOfTheGraveCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //"Increase damage dealt by zombies by the number of zombies in play.

            Func<DealDamageAction, int> X = (DealDamageAction card) => GameController.FindCardsWhere(c => c.IsInPlayAndHasGameText && c.IsZombie, true).Count();

            //damage dealt by zombies
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsCard && dd.DamageSource.Card.IsZombie, X);

            //Damage dealt to zombies is reduced by 1
            AddReduceDamageTrigger((Card c) => c.IsZombie, 1);
        }
    }
}
