using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    /// <summary>
    /// Chairman character: immune on the front, flips once enough underbosses are trashed.
    /// </summary>
    public class TheChairmanCharacterCardController : VillainCharacterCardController
    {
        public TheChairmanCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Whilst front side, show the number of underbosses in the villain trash.
            SpecialStringMaker.ShowNumberOfCardsAtLocation(base.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsUnderboss, "underboss"), () => true).Condition = () => !CharacterCard.IsFlipped;

            // When flipped to reverse side, indicate how much damage he's taken.
            SpecialStringMaker.ShowDamageTaken(CharacterCard).Condition = () => CharacterCard.IsFlipped;
        }

        /// <summary>
        /// Guarantees the front side at start of play regardless of any earlier state.
        /// </summary>
        public override IEnumerator Play()
        {
            // Enter play front side up.
            Card.SetFlipped(false);
            return base.Play();
        }

        public override void AddTriggers()
        {
            base.AddTriggers();

            // Challenge healing is registered on either side, not as a side trigger.
            if (IsGameChallenge)
            {
                // If an Advanced Game Challenge Is Active:  At the start of his turn, The Chairman gains hp equal to H if he is still in play.
                AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, ChallengeModeResponse, TriggerType.GainHP);
            }
        }
        /// <summary>
        /// Side triggers are rebuilt on each flip, so each branch registers only its own side.
        /// </summary>
        public override void AddSideTriggers()
        {
            if (!Card.IsFlipped)
            {
                // While his ongoing game text is active:
                // He is immune to damage.
                AddSideTrigger(AddImmuneToDamageTrigger(dd => dd.Target == this.Card));

                // At the start of his turn, The Chairman flips if there are at least 3 underbosses in the villain trash (any underboss in Advanced Mode).

                // Flip this card in Normal Mode.
                Func<PhaseChangeAction, bool> flipCriteria = p => TurnTaker.Trash.Cards.Where(c => c.IsUnderboss).Count() >= 3;
                // Advanced mode lowers the flip threshold from three underbosses to one.
                if (GameController.Game.IsAdvanced)
                {
                    // Flip this card in Advanced Mode.
                    flipCriteria = p => TurnTaker.Trash.Cards.Any(c => c.IsUnderboss);
                }

                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker,
                    FlipThisCharacterCardResponse,
                    TriggerType.FlipCard,
                    flipCriteria));
            }
            else
            {
                // He is immune to damage from environment cards.
                AddSideTrigger(AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == this.Card && dd.DamageSource.IsEnvironmentCard));

                // With {H}=3 the bonus is 1 normally and 3 in advanced mode; at {H}=2 normal mode
                // adds nothing.
                int damage = GameController.Game.IsAdvanced ? H : H - 2;

                // Damage dealt by thugs is increased by {H} - 2 ( {H} in Advanced Modes).
                Func<DealDamageAction, bool> increaseCriteria = dd => dd.DamageSource.IsCard && dd.DamageSource.Card.IsThug;
                AddSideTrigger(AddIncreaseDamageTrigger(increaseCriteria, damage));

                // Anything damaging him is hit back with melee damage of the same amount used for
                // thug boosts.
                AddSideTrigger(AddCounterDamageTrigger(dd => dd.Target == this.Card, () => this.Card, () => this.Card, false, damage, DamageType.Melee, null, true, 1));

                // Flip back to the front side after he is destroyed.
                AddAfterDestroyedAction(FlipToFrontResponse);
            }
            // Registered on both sides so destroying him defeats the villain whichever side is up.
            AddDefeatedIfDestroyedTriggers(true); //If flipped to front, still get defeated if destroyed.
        }

        /// <summary>
        /// Returns him to the front side after destruction.
        /// </summary>
        private IEnumerator FlipToFrontResponse(GameAction action)
        {
            if (Card.IsFlipped)
            {
                Card.SetFlipped(false);
            }
            yield return null;
        }

        /// <summary>
        /// Heals only while in play with active text; {H} is the number of heroes.
        /// </summary>
        private IEnumerator ChallengeModeResponse(GameAction action)
        {
            if (this.Card.IsInPlayAndHasGameText)
            {
                IEnumerator coroutine = GainHP(Card, H);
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
