using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.FrightTrainTeam
{
    public class FrightTrainTeamCharacterCardController : VillainTeamCharacterCardController
    {
        public FrightTrainTeamCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Useful to see what the dealt damage will be.
            this.SpecialStringMaker.ShowHeroTargetWithHighestHP().ShowWhileIncapacitated = true;
        }

        /// <summary>
        /// Each side registers its own triggers; the front side has the end-of-turn damage plus the
        /// Advanced and Challenge rules, the back side only the start-of-turn self damage.
        /// </summary>
        public override void AddSideTriggers()
        {
            if (!this.Card.IsFlipped)
            {
                // DealDamage: At the end of your turn, Fright Train Team deals the hero target with the highest HP 3 melee damage.
                AddSideTrigger(AddEndOfTurnTrigger(tt => tt == TurnTaker, p => DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 3, DamageType.Melee), TriggerType.DealDamage));

                // Advanced
                // Increase damage dealt by Fright Train Team by 1.
                if (TurnTaker.IsAdvanced)
                {
                    // Stacks with EngineOfDestruction's +1, so on Advanced the 3 end-of-turn
                    // damage becomes 5 while both are active.
                    AddSideTrigger(AddIncreaseDamageTrigger(dd => dd.DamageSource.IsSameCard(CharacterCard), 1));
                }

                // Challenge
                // Damage dealt by hero sources to any target other than Fright Train Team is redirected to this card.
                if (TurnTaker.IsChallenge)
                {
                    // The redirect points to Card while the exemption checks CharacterCard; the
                    // condition skips damage already aimed at CharacterCard, so it cannot loop.
                    AddSideTrigger(AddRedirectDamageTrigger(
                        (dd => dd.DamageSource.IsHero && dd.Target != CharacterCard),
                        (dd => Card)));
                }
            }
            else
            {
                // Damage: At the start of your turn, the hero target with the highest HP deals itself 2 toxic damage.
                AddSideTrigger(AddStartOfTurnTrigger(tt => tt == TurnTaker, HighestDealsSelfDamageResponse, TriggerType.DealDamage));
            }
        }

        /// <summary>
        /// Uses a what-if 2 toxic damage so the "highest HP" pick takes into account effects that
        /// would change that damage.
        /// </summary>
        private IEnumerator HighestDealsSelfDamageResponse(PhaseChangeAction phase)
        {
            List<DealDamageAction> whatIfDamage = new List<DealDamageAction>()
            {
                new DealDamageAction(GetCardSource(), null, null, 2, DamageType.Toxic)
            };

            List<Card> storedResults = new List<Card>();
            IEnumerator coroutine = FindTargetWithHighestHitPoints(1, (Card c) => c.IsHero, storedResults, whatIfDamage);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // No hero target found means no damage is dealt and the turn goes on.
            Card highest = storedResults.FirstOrDefault();
            if (highest != null)
            {
                coroutine = DealDamageToSelf((Card c) => c == highest, 2, DamageType.Toxic);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }
    }
}
