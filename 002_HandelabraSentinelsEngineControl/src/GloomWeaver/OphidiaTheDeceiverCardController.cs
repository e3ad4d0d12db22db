using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Linq;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    public class OphidiaTheDeceiverCardController : CardController
    {
        public OphidiaTheDeceiverCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Shows the hero target with the highest HP so players can see who will be hit.
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            //"At the end of your turn, this card deals the hero target with the highest HP X toxic damage."

            //X is H plus the number of voodoo pins in play
            Func<Card, int?> X = (Card card) => H + GameController.FindCardsWhere(c => c.IsInPlayAndHasGameText && c.IsVoodooPin, true).Count();

            // X is worked out when the damage is dealt, so pins played during the turn count; with
            // H = 3 and 2 pins in play the hit is 5 toxic.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => 
            base.DealDamageToHighestHP(base.Card, 1, (Card c) => c.IsHero, X, DamageType.Toxic, false, false, null, null, null, null, false), TriggerType.DealDamage, null);
        }
    }
}
