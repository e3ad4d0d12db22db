/*
 * Registers a single increase trigger matched by IsSameCard against the character card and by
 * damage type, so cold damage from other sources, and the character's damage of other types, keep
 * their amounts.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    /*
     * Increase cold damage dealt byat_target{ABSOLUTE_ZERO} by 1.
     */
    public class FocusedAperturesCardController : CardController
    {
        public FocusedAperturesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddIncreaseDamageTrigger((dd) => dd.DamageSource.IsSameCard(this.CharacterCard) && dd.DamageType == DamageType.Cold, 1);
        }
    }
}
