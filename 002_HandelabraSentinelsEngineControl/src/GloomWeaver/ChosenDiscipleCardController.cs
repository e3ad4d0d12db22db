using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Linq;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    public class ChosenDiscipleCardController : CardController
    {
        public ChosenDiscipleCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNumberOfCardsAtLocation(base.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsZombie, "zombie"));
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            //"At the end of your turn, play a zombie from their trash."

            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction pca) => 
            PlayCardFromLocation(base.TurnTaker.Trash, "ZombieServant", true), //put a zombie servant from the trash into play
            TriggerType.PlayCard);

            //X = 2 plus the number of zombies in play
            Func<Card, int?> X = (Card card) => 2 + GameController.FindCardsWhere(c => c.IsInPlayAndHasGameText && c.IsZombie, true).Count();

            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p)
            => DealDamageToHighestHP(base.Card, 1, (Card c) => c.IsHero, X, DamageType.Melee, false, false, null, null, null, null, false), TriggerType.DealDamage, null);
        }
    }
}
