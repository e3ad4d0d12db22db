using System;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.OmnitronIV
{
    public class TechnoPursuerCardController : CardController
    {
        public TechnoPursuerCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows the lowest-HP non-device target, which is the one the end-of-turn damage
            // picks.
            base.SpecialStringMaker.ShowLowestHP(1, null, new LinqCardCriteria((Card c) => !c.IsDevice, "non-device", true, false, "target", "target"), null);
        }

        /// <summary>
        /// With 3 drones in play, the lowest non-device target takes 4 energy damage.
        /// </summary>
        public override void AddTriggers()
        {
            // At the end of this card's turn, it deals the non-device target with the lowest HP X + 1 energy damage, where X is the number of Drone cards in play.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => DealDamageToLowestHP(Card, 1, (Card c) => !c.IsDevice, (Card ca) => (int?)(FindCardsWhere((Card cd) => cd.IsInPlayAndHasGameText && cd.IsDrone, false).Count() + 1), DamageType.Energy, false, false, null, 1, null, null, false), TriggerType.DealDamage, null);

            // Whenever this card destroys a target, the top environment card is played after that
            // destruction.
            AddTrigger<DestroyCardAction>((DestroyCardAction d) => d.WasCardDestroyed && d.CardToDestroy.Card.IsTarget && d.CardSource != null && d.CardSource.Card == Card, d => PlayTheTopCardOfTheEnvironmentDeckWithMessageResponse(d), TriggerType.PlayCard, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
        }
    }
}
