/*
 * Increases damage dealt by the character card by 1 and reduces damage dealt to it by 1, so an
 * incoming 3 becomes 2.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public class PipeWrenchCardController : ToolCardController
    {
        public PipeWrenchCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), 1);
            AddReduceDamageTrigger((Card c) => c == CharacterCard, 1);
        }
    }
}
