/*
 * Card that switches the hero to huge form on play, then stays out and shields other heroes until
 * its owner's next turn begins.
 */
using System.Runtime;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
    public class ThorathianMonolithCardController : SkyScraperOneShotCardController
    {
        public ThorathianMonolithCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SwitchToForm = HugeCharacterCard;
        }

        public override void AddTriggers()
        {
            // Damage to the character card drops by 2, so 5 becomes 3.
            AddReduceDamageTrigger((Card c) => c == CharacterCard, 2);
            // Damage aimed at any hero target other than the character card is redirected to the
            // character card.
            AddRedirectDamageTrigger((DealDamageAction dd) => dd.Target.IsHero && dd.Target != this.CharacterCard, (DealDamageAction dd) => this.CharacterCard, false);
            // At the start of its owner's next turn the card destroys itself, ending both effects
            // above.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => DestroyCard(Card), TriggerType.DestroyCard);
        }
    }
}
