using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    public class ProfaneZealotCardController : CardController
    {
        public ProfaneZealotCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //"Reduce damage dealt to villains by 1."
            AddReduceDamageTrigger(c => c.IsVillain, 1);

            // Whenever another target card is destroyed while this card is in play, regain {H} HP.
            this.AddTrigger<DestroyCardAction>((DestroyCardAction destroyCard) => destroyCard.CardToDestroy.Card.IsTarget && destroyCard.WasCardDestroyed && destroyCard.CardToDestroy.Card != this.Card && this.Card.IsInPlayAndHasGameText, (DestroyCardAction d) => GainHP(Card, H), TriggerType.GainHP, TriggerTiming.After);
        }
    }
}
