using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    public class PouchOfBonesCardController : CardController
    {
        public PouchOfBonesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //"Reduce damage dealt to zombies by 1.
            AddReduceDamageTrigger((Card c) => c.IsZombie, 1);

            //"Whenever a zombie enters play, a villain target regains {H} HP"
            AddTargetEntersPlayTrigger((Card c) => c.IsZombie, (Card c) => GainHP(DecisionMaker, (Card card) => card.IsVillain, H), new TriggerType[] { TriggerType.GainHP }, TriggerTiming.After);
        }
    }
}
