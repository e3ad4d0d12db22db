/*
 * Prevents any damage to the hero's character card whose amount is exactly 1. While the rhinoceros
 * form is active, it also offers 1 HP at the start of the hero's own turn. CanOrderAffectOutcome
 * reports damage aimed at the character card as order-sensitive, since whether the prevention
 * applies depends on the amount at the moment it is checked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheNaturalist
{
    public class ResilientHideCardController : NaturalistCardController
    {
        public ResilientHideCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Only an amount of exactly 1 is prevented: a 1-damage hit is stopped, a 2-damage hit
            // passes in full, and a 2-damage hit reduced to 1 before this check would then be
            // stopped.
            AddPreventDamageTrigger((DealDamageAction dd) => dd.Target == this.CharacterCard && dd.Amount == 1);

            // The trigger fires only on this hero's own turn, and only while IsRhinoceros holds.
            AddStartOfTurnTrigger((TurnTaker tt) => this.TurnTaker == tt && this.IsRhinoceros, new Func<PhaseChangeAction, IEnumerator>(this.MaybeGainHPResponse), TriggerType.GainHP);
        }

        private IEnumerator MaybeGainHPResponse(PhaseChangeAction p)
        {
            List<bool> storedResults = new List<bool>();
            // The player decides whether to use the rhinoceros effect; an empty result list is
            // treated the same as declining.
            IEnumerator e = base.ShouldActivateEffect(RHINOCEROS, storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            if (storedResults.Count() > 0 && storedResults.First())
            {
                e = base.GainHP(this.CharacterCard, 1);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(e);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
            yield break;
        }

        public override bool CanOrderAffectOutcome(GameAction action)
        {
            return action is DealDamageAction && (action as DealDamageAction).Target == this.CharacterCard;
        }
    }
}
