/*
 * Gives a villain team character card a different set of triggers on each side. On the front, at
 * the end of its own turn it deals 2 melee damage to the hero target with the lowest HP and then 2
 * melee damage to itself. Advanced mode adds a reduction of 2 tied to devices, and challenge mode
 * makes it immune to damage from villain sources. On the flipped side, at the start of its turn it
 * calls DealDamageToSelf with a hero filter for 1 toxic damage.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class BaronBladeTeamCharacterCardController : VillainTeamCharacterCardController
    {
        public BaronBladeTeamCharacterCardController(Card card, TurnTakerController turnTakerController) 
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);
        }
        
        public override void AddSideTriggers()
        {
            // The flipped state is read when side triggers are added, and each trigger is
            // registered through AddSideTrigger so that it belongs to the current side only.
            if (!this.Card.IsFlipped)
            {
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.DealDamageToLowestAndSelfResponse, TriggerType.DealDamage));
                if (this.TurnTaker.IsAdvanced)
                {
                    AddSideTrigger(this.AddReduceDamageTrigger((Card c) => c.IsDevice, 2));
                }
                if (this.TurnTaker.IsChallenge)
                {
                    // Only damage aimed at this exact card from a villain source is blocked.
                    // Villain damage to other cards and hero damage to this card still go through.
                    AddSideTrigger(this.AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == this.Card && dd.DamageSource.IsVillain));
                }
            } else {                
                AddSideTrigger(AddStartOfTurnTrigger(tt => tt == this.TurnTaker, 
                    (p) => DealDamageToSelf(c => c.IsHero, 1, DamageType.Toxic), 
                    TriggerType.DealDamage));
            }
        }

        private IEnumerator DealDamageToLowestAndSelfResponse(PhaseChangeAction p)
        {
            // Both coroutines are built up front, but the hero hit always runs before the
            // self-hit. In the non-Unity path they are exhausted in that order before a single
            // yield.
            IEnumerator coroutine = this.DealDamageToLowestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 2, DamageType.Melee);
            IEnumerator selfDamageCoroutine = this.DealDamage(base.CharacterCard, base.CharacterCard, 2, DamageType.Melee);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(selfDamageCoroutine);
            } else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                this.GameController.ExhaustCoroutine(selfDamageCoroutine);
                yield return null;
            }
        }
    }
}
