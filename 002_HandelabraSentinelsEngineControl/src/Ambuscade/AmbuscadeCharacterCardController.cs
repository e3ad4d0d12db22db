/*
 * Runs the Ambuscade villain character card's two sides. Each side registers its own triggers
 * through AddSideTriggers, which reads IsFlipped when it runs. The front side deals end-of-turn
 * projectile damage to the hero target with the highest HP. The flipped side is immune to damage,
 * hits the hero target with the lowest HP with energy damage, and flips back at the start of her
 * turn unless the card named by PERSONAL_CLOAKING_DEVICE_IDENTIFIER is in play. The Personal
 * Cloaking Device card flips her when it is played.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public class AmbuscadeCharacterCardController : VillainCharacterCardController
    {

        public const string PERSONAL_CLOAKING_DEVICE_IDENTIFIER = "PersonalCloakingDevice";

        public AmbuscadeCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The special string names the same target that the front side's end-of-turn trigger
            // picks.
            SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        /// <summary>
        /// Entering play does nothing here, because all of her behaviour comes from the side
        /// triggers.
        /// </summary>
        public override IEnumerator Play()
        {
            yield return null;
        }

        public override void AddSideTriggers()
        {
            if (!base.Card.IsFlipped)
            {
                // Damage scales with the hero count. For example, an H of 4 gives 3 projectile
                // damage.
                int damageAmount = this.GameController.Game.H - 1;

                SideTriggers.Add(AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.CharacterCard, c => c.IsHero, TargetType.HighestHP, damageAmount, DamageType.Projectile));
                if (this.GameController.Game.IsAdvanced)
                {
                    // Advanced mode on the front side adds a reduce-by-1 damage trigger keyed on
                    // villain cards.
                    SideTriggers.Add(AddReduceDamageTrigger(c => c.IsVillain, 1));
                }
            }
            else
            {
                // She stays flipped, and so stays immune, for as long as the cloaking device
                // remains in play at the start of her turn.
                SideTriggers.Add(base.AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, FlipIfNoCloakingDeviceResponse, TriggerType.FlipCard));
                SideTriggers.Add(AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == base.Card));

                int damageAmount = this.GameController.Game.H - 1;

                SideTriggers.Add(AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.CharacterCard, c => c.IsHero, TargetType.LowestHP, damageAmount, DamageType.Energy));
                if (this.GameController.Game.IsAdvanced)
                {
                    // Advanced mode on the flipped side makes all damage she deals irreducible.
                    SideTriggers.Add(AddMakeDamageIrreducibleTrigger(dd => dd.DamageSource.IsSameCard(base.Card)));
                }
            }

            // This trigger is added on both sides. It runs hidden, before any destroy action aimed
            // at this card.
            SideTriggers.Add(AddTrigger((DestroyCardAction destroyCard) => destroyCard.CardToDestroy == this, CannotBeMovedResponse, TriggerType.Hidden, TriggerTiming.Before));

            AddDefeatedIfDestroyedTriggers(false);
        }

        private IEnumerator FlipIfNoCloakingDeviceResponse(PhaseChangeAction phaseChange)
        {
            // The cloaking device is found by identifier. A copy lying under another card does not
            // count as in play.
            if (!GameController.IsCardInPlayAndNotUnderCard(PERSONAL_CLOAKING_DEVICE_IDENTIFIER))
            {
                // Flip this card
                IEnumerator coroutine = base.FlipCard(this);
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }
    }
}
