/*
 * A bounty card placed next to a non-hero target. The character deals 1 more damage to bounty
 * targets, and the first time each bounty target deals damage in a turn, the hero may use a power.
 * A before-trigger records the attacking bounty target in _storedTarget. An after-trigger then
 * confirms that same source actually dealt damage, clears the field, sets a per-source flag and
 * offers the power. When the card it is next to leaves play, the engine's move-to-play-area
 * trigger handles this card.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class TheUltimateTargetCardController : BountyCardController
    {
        /// <summary>
        /// Base name of the property flag. GeneratePerTargetKey combines it with the damage source,
        /// so each source has its own flag.
        /// </summary>
        private const string TargetHasDealtDamageThisTurn = "TargetHasDealtDamageThisTurn";
        /// <summary>
        /// Shared by the two DealDamageAction triggers. It holds the bounty target whose damage is
        /// pending.
        /// </summary>
        private Card _storedTarget;

        public TheUltimateTargetCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            NextToCardCriteria = new LinqCardCriteria((Card c) => !c.IsHero && c.IsTarget, "non-hero targets");
        }

        public override void AddTriggers()
        {
            // Reset whenever triggers are added, so no earlier target carries over.
            _storedTarget = null;

            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.CharacterCard) && IsBountyTarget(dd.Target), 1);

            this.AddTrigger<DealDamageAction>((DealDamageAction dd) => IsBountyTarget(dd.DamageSource.Card) && !HasBeenSetToTrueThisTurn(this.GeneratePerTargetKey(TargetHasDealtDamageThisTurn, dd.DamageSource)), 
                                              (DealDamageAction dd) => StoreTargetResponse(dd), 
                                              TriggerType.Hidden, 
                                              TriggerTiming.Before);
            // Requires DidDealDamage. If the damage was prevented, no power is offered and the
            // flag stays unset, so a later hit that turn can still qualify.
            this.AddTrigger<DealDamageAction>((DealDamageAction dd) => _storedTarget != null && dd.DamageSource.Card == _storedTarget && dd.DidDealDamage && !HasBeenSetToTrueThisTurn(this.GeneratePerTargetKey(TargetHasDealtDamageThisTurn, dd.DamageSource)),
                                              (DealDamageAction dd) => UsePowerResponse(dd),
                                              TriggerType.UsePower,
                                              TriggerTiming.After);
            AddIfTheCardThatThisCardIsNextToLeavesPlayMoveItToTheirPlayAreaTrigger(false);
        }

        private IEnumerator UsePowerResponse(DealDamageAction dd)
        {
            _storedTarget = null;
            // Set before the power is used, so the flag is already in place if the power leads to
            // more damage from this source.
            SetCardPropertyToTrueIfRealAction(this.GeneratePerTargetKey(TargetHasDealtDamageThisTurn, dd.DamageSource));
            IEnumerator coroutine = SelectAndUsePower(base.DecisionMaker, true, null, null, true, false, true);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        private IEnumerator StoreTargetResponse(DealDamageAction dd)
        {
            // Damage from a non-card source leaves _storedTarget unchanged.
            if (dd.DamageSource.IsCard)
            {
                _storedTarget = dd.DamageSource.Card;
            }
            yield return null;
        }
    }
}
