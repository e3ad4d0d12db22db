/*
 * Character card controllers for Citizen Hammer and Citizen Anvil, where AddSideTriggers picks a
 * trigger set by whether the card is flipped. On the front side, each card is immune to damage
 * from the other, identified by card identifier. Hammer's front side deals fire damage at the end
 * of its turn. Anvil's front side brings Hammer back at the end of its turn if Hammer is
 * incapacitated, by setting Hammer to 17 HP and flipping it. The flipped sides either raise fire
 * damage to non-villain targets or heal the lowest villain target. Advanced mode adds extra damage
 * triggers to the front sides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.CitizensHammerAndAnvilTeam
{
    public class CitizenHammerTeamCharacterCardController : CitizenTeamCharacterCardController
    {
        public CitizenHammerTeamCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The special string shows the two non-villain targets with the highest HP, which
            // matches the end-of-turn trigger.
            base.SpecialStringMaker.ShowHighestHP(2, null, new LinqCardCriteria(c => !c.IsVillain, "non-villain"));
        }

        public override void AddSideTriggers()
        {
            if (!Card.IsFlipped)
            {
                // Hammer ignores damage whose source card has Anvil's identifier.
                base.AddSideTrigger(base.AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == base.Card && dd.DamageSource.IsCard && dd.DamageSource.Card.Identifier == "CitizenAnvilTeamCharacter"));
                // At the end of its turn, Hammer deals 2 fire damage to non-villain targets chosen
                // by highest HP.
                base.AddSideTrigger(base.AddDealDamageAtEndOfTurnTrigger(TurnTaker, base.Card, (Card c) => !c.IsVillain, TargetType.HighestHP, 2, DamageType.Fire, false, false, 2, 1));
                if (base.TurnTaker.IsAdvanced)
                {
                    // In Advanced mode, damage dealt by Hammer is increased by 1.
                    base.AddSideTrigger(base.AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.Card == base.Card, 1));
                }
            }
            else
            {
                // On the flipped side, every fire damage to a non-villain target is increased by
                // 1, whatever its source.
                Func<DealDamageAction, bool> criteria = (DealDamageAction dd) => dd.DamageType == DamageType.Fire && !dd.Target.IsVillain;
                base.AddSideTrigger(base.AddIncreaseDamageTrigger(criteria, 1));
            }
        }
    }
    public class CitizenAnvilTeamCharacterCardController : CitizenTeamCharacterCardController
    {
        public CitizenAnvilTeamCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddSideTriggers()
        {
            if (!Card.IsFlipped)
            {
                // Anvil ignores damage whose source card has Hammer's identifier.
                AddSideTrigger(base.AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == base.Card && dd.DamageSource.IsCard && dd.DamageSource.Card.Identifier == "CitizenHammerTeamCharacter"));
                // The trigger fires at the end of Anvil's turn only when Hammer is incapacitated.
                // Hammer is found by identifier each time, not through any replacement.
                AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker && FindCard("CitizenHammerTeamCharacter").IsIncapacitated, HammerIncapResponse, new TriggerType[]
				{
					TriggerType.FlipCard,
					TriggerType.GainHP
				}));
                if (TurnTaker.IsAdvanced)
                {
                    // In Advanced mode, Anvil and the first other character card of its turn taker
                    // take 1 less damage. With two character cards, that other card is Hammer.
                    AddSideTrigger(base.AddReduceDamageTrigger((Card c) => c == Card || c == TurnTaker.CharacterCards.Where(delegate (Card card) { return card != Card; }).FirstOrDefault(), 1));
                }
            }
            else
            {
                // On the flipped side, at the start of its turn, the villain target with the
                // lowest HP gains HP.
                AddSideTrigger(base.AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, LowestVillainTargetGainHPResponse, TriggerType.GainHP));
            }
        }

        /// <summary>
        /// Brings Hammer back. Its HP is set to 17 before it is flipped, so it returns at 17 HP.
        /// </summary>
        private IEnumerator HammerIncapResponse(PhaseChangeAction p)
        {
            Card hammer = FindCard("CitizenHammerTeamCharacter");
            IEnumerator flipCoroutine = base.SendMessage(hammer.Title + " re-enters play.");
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(flipCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(flipCoroutine);
                yield return null;
            }
            flipCoroutine = SetHP(hammer, 17);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(flipCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(flipCoroutine);
                yield return null;
            }
            flipCoroutine = FlipCard(hammer);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(flipCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(flipCoroutine);
                yield return null;
            }
            yield break;
        }

        private IEnumerator LowestVillainTargetGainHPResponse(PhaseChangeAction p)
        {
            List<Card> storedResults = new List<Card>();
            // Finds the single villain target with the lowest HP.
            IEnumerator coroutine = FindTargetWithLowestHitPoints(1, (Card c) => c.IsVillain, storedResults, null, false, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            Card lowestVillainTarget = storedResults.FirstOrDefault<Card>();
            // If no villain target was found, or the card found is no longer a target, nothing is
            // healed.
            if (lowestVillainTarget != null && lowestVillainTarget.IsTarget)
            {
                // The lowest villain target gains 2 HP.
                coroutine = GainHP(lowestVillainTarget, 2);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
