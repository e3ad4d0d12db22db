/*
 * At the start of its owner's turn, the hero picks a damage type. Damage dealt by the character
 * card becomes that type until the turn ends, and damage of that type dealt to the character card
 * is reduced by 1 until the owner's next turn starts. Both status effects also end if the
 * character card is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class ElementalSubwaveInducerCardController : CardController
    {
        public ElementalSubwaveInducerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Fires only at the start of the turn of this card's owner.
            this.AddStartOfTurnTrigger(tt => tt == TurnTaker, SelectDamageTypeResponse, TriggerType.SelectDamageType);
        }

        private IEnumerator SelectDamageTypeResponse(PhaseChangeAction phaseChange)
        {
            List<SelectDamageTypeDecision> storedResults = new List<SelectDamageTypeDecision>();
            IEnumerator selectTypeEnumerator = SelectDamageType(this.HeroTurnTakerController, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectTypeEnumerator);
            }
            else
            {
                GameController.ExhaustCoroutine(selectTypeEnumerator);
            }

            // Reads the type from the first completed decision in storedResults, which
            // SelectDamageType filled.
            DamageType? damageType = storedResults.First(d => d.Completed).SelectedDamageType;

            //Damage dealt by Tempest this turn becomes the selected type
            ChangeDamageTypeStatusEffect effect = new ChangeDamageTypeStatusEffect(damageType.Value);
            // Limits the type change to damage whose source is the character card.
            effect.SourceCriteria.IsSpecificCard = this.CharacterCard;
            // The type change ends when the current turn is over.
            effect.UntilThisTurnIsOver(this.GameController.Game);
            effect.BeforeOrAfter = BeforeOrAfter.After;
            //Remove this status effect when Tempest is destroyed
            effect.CardDestroyedExpiryCriteria.Card = this.CharacterCard;

            IEnumerator applyEnumerator = AddStatusEffect(effect, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(applyEnumerator);
            }
            else
            {
                GameController.ExhaustCoroutine(applyEnumerator);
            }

            //Reduce damage of that type dealt to Tempest by 1 until the start of the next turn
            ReduceDamageStatusEffect reduceDamageEffect = new ReduceDamageStatusEffect(1);
            // The reduction applies only when the character card is the target.
            reduceDamageEffect.TargetCriteria.IsSpecificCard = this.CharacterCard;
            // Only damage of the chosen type is reduced; other types dealt to the character card
            // are not.
            reduceDamageEffect.DamageTypeCriteria.AddType(damageType.Value);
            // Unlike the type change, this reduction lasts until the start of the owner's next
            // turn, so it also covers the turns in between.
            reduceDamageEffect.UntilStartOfNextTurn(TurnTaker);
            reduceDamageEffect.BeforeOrAfter = BeforeOrAfter.Before;
            reduceDamageEffect.CardDestroyedExpiryCriteria.Card = this.CharacterCard;

            applyEnumerator = AddStatusEffect(reduceDamageEffect, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(applyEnumerator);
            }
            else
            {
                GameController.ExhaustCoroutine(applyEnumerator);
            }
        }
    }
}
