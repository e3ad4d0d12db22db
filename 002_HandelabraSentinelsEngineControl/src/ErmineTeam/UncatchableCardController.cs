/*
 * Whenever damage would be dealt to the villain character card, that damage is prevented and this
 * card is destroyed in its place.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.ErmineTeam
{
    public class UncatchableCardController : CardController
    {
        public UncatchableCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The criteria compares only the target, so any source or damage type sets it off.
        /// </summary>
        public override void AddTriggers()
        {
            // If this villain would be dealt damage, destroy this card instead.
            AddPreventDamageTrigger(dd => dd.Target == CharacterCard, dd => DestroyCard(Card), new TriggerType[]{ TriggerType.DestroyCard });
        }
    }
}
