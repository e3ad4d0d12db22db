/*
 * Adds two triggers for Solar Flare. Fire damage whose source is Ra's character card is increased
 * by 2. At the end of Ra's own turn, a response runs that uses Ra's character card as both source
 * and target for 4 psychic damage and is listed as dealing damage or destroying a card.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class SolarFlareCardController : CardController
    {
        public SolarFlareCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // For example, a 2 fire hit from Ra becomes 4, and damage of any other type is left
            // unchanged.
            AddIncreaseDamageTrigger((DealDamageAction dealDamage) => dealDamage.DamageType == DamageType.Fire && dealDamage.DamageSource.IsSameCard(base.CharacterCard), 2, null, null);
            // The filter limits this to the end of this card owner's turn, not every turn.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => DealDamageOrDestroyThisCardResponse(p, base.CharacterCard, base.CharacterCard, 4, DamageType.Psychic, false), new TriggerType[]
            {
                TriggerType.DealDamage,
                TriggerType.DestroyCard
            }, null);
        }
    }
}
