/*
 * Psychic damage is increased by 2 while the card is in play. When the given turn taker is active,
 * damage from hero sources is also made unincreasable before it is dealt.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MissInformationTeam
{
    public class JudgeMentalCardController : CardController
    {
        public JudgeMentalCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageType == DamageType.Psychic, 2);
            // Runs before the damage is dealt; the turn-taker check is made each time the trigger
            // is tested.
            AddTrigger((DealDamageAction dd) => IsTurnTakerActiveInThisGame("TheSentinels") && dd.DamageSource.IsHero, HeroDamageIncreaseResponse, TriggerType.MakeDamageUnincreasable, TriggerTiming.Before);
        }

        private IEnumerator HeroDamageIncreaseResponse(DealDamageAction dd)
        {
            yield return GameController.StartCoroutine(MakeDamageUnincreasable(dd));
        }
    }
}
