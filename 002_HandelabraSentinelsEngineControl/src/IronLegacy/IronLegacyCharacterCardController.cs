/*
 * Runs the villain character card as two sides, registering a different set of triggers depending
 * on Card.IsFlipped. The front side flips at the start of the villain turn at 20 HP or lower, and
 * the back side flips back at 25 or more, so from 21 to 24 HP neither side flips. AddTriggers
 * layers a challenge-mode revival over the base triggers, and the back side's end-of-turn attack
 * and heal run through DealDamageToLowestResponse.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.IronLegacy
{
    public class IronLegacyCharacterCardController : VillainCharacterCardController
    {
        /// <summary>
        /// Per-turn flag name shared by the advanced redirect trigger and the status string built
        /// in the constructor, so the string reports exactly when that trigger has fired.
        /// </summary>
        private const string WouldBeDealtDamage = "IronLegacyWouldBeDealtDamage";

        public IronLegacyCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Each status string shows only while its Condition returns true, so all three appear
            // only on the flipped side; the lowest-HP hero target is the one the back side's
            // end-of-turn damage hits.
            base.SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1).Condition = () => this.Card.IsFlipped;
            // Shown only in advanced mode, since the first-time redirect that sets this flag is
            // registered only then.
            base.SpecialStringMaker.ShowIfElseSpecialString(() => this.HasBeenSetToTrueThisTurn(WouldBeDealtDamage)
                , () => this.Card.Title + " can no longer redirect damage this turn.", () => this.Card.Title + " has not yet redirected damage this turn.").Condition = () => this.Card.IsFlipped && this.IsGameAdvanced;
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP().Condition = () => this.Card.IsFlipped && this.IsGameAdvanced;
        }

        public override void AddTriggers()
        {
            base.AddTriggers();
            
            // Kept out of the IsFlipped branches, so the challenge revival at the start of the
            // villain turn runs whichever side is up.
            if (this.IsGameChallenge)
            {
                AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, ChallengeModeResponse, TriggerType.PlayCard);
            }
        }
        
        public override void AddSideTriggers()
        {
            // HP is checked only when the villain turn starts, so falling to 20 or below mid-round
            // waits until then; at 18 HP the card flips, at 21 it does not.
            if (!this.Card.IsFlipped)
            {
                // Start of turn: Flip this card
                base.AddSideTrigger(base.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, FlipThisCharacterCardResponse, TriggerType.FlipCard, (PhaseChangeAction p) => this.CharacterCard.HitPoints.Value <= 20));

                // Immune to damage from the environment.
                AddSideTrigger(this.AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == this.CharacterCard && dd.DamageSource.IsEnvironment));

                // At the end of the villain turn, Iron Legacy deals each hero 3 melee damage.               
                base.AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.DealDamage(this.CharacterCard, (Card c) => c.IsHero, 3, DamageType.Melee, false, false), TriggerType.DealDamage));

                // Advanced: Damage dealt by Iron Legacy is irreducible.
                if (this.GameController.Game.IsAdvanced)
                {
                    AddSideTrigger(this.AddMakeDamageIrreducibleTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.CharacterCard)));
                }
            }
            else
            {
                // Start of turn: Flip this card
                base.AddSideTrigger(base.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, FlipThisCharacterCardResponse, TriggerType.FlipCard, (PhaseChangeAction p) => this.CharacterCard.HitPoints >= 25));

                AddSideTrigger(AddReduceDamageTrigger((Card c) => c == CharacterCard, 1));

                // End of turn: Iron Legacy deals the hero target with the lowest HP H - 1 melee damage, then regains H + 1 HP.
                base.AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DealDamageToLowestResponse, TriggerType.DealDamage));

                // Advanced - The first time each turn {IronLegacy} would be dealt damage, that damage is redirected to the hero target with the highest HP.
                if (this.GameController.Game.IsAdvanced)
                {
                    // Keyed on WouldBeDealtDamage, so only the first damage each turn aimed at
                    // Iron Legacy goes to the hero target with the highest HP; later damage that
                    // turn reaches him, reduced by 1.
                    AddSideTriggers(AddFirstTimePerTurnRedirectTrigger(dd => dd.Target == CharacterCard, WouldBeDealtDamage, TargetType.HighestHP, (Card c) => c.IsHero, 1)); 
                }
            }

            // Added after both branches so that destruction counts as defeat on either side.
            this.AddDefeatedIfDestroyedTriggers(false);
        }

        /// <summary>
        /// Hits one hero target with the lowest HP for H - 1 melee, then heals Iron Legacy by H +
        /// 1; with H = 3 that is 2 damage, then 3 HP.
        /// </summary>
        private IEnumerator DealDamageToLowestResponse(PhaseChangeAction p)
        {
            IEnumerator coroutine;
            IEnumerator gainHPCoroutine;

            coroutine = this.DealDamageToLowestHP(this.CharacterCard, 1, (Card c) => c.IsHero, this.H - 1, DamageType.Melee, numberOfTargets: 1);
            gainHPCoroutine = this.GainHP(this.CharacterCard, this.H + 1);

            // Both branches keep the order: damage resolves before healing starts, and without
            // Unity both run to completion before a single yield.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(gainHPCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(gainHPCoroutine);
                yield return null;
            }
            yield break;
        }

        private IEnumerator RedirectDamageResponse(DealDamageAction dd)
        {
            IEnumerator coroutine;

            // Remember that damage has been redirected this turn.
            SetCardPropertyToTrueIfRealAction(WouldBeDealtDamage);
            
            List<Card> storedResults = new List<Card>();
            coroutine = FindTargetWithHighestHitPoints(1, (Card c) => c.IsHero, storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            Card nextTarget = storedResults.FirstOrDefault();
            if (nextTarget != null)
            {
                coroutine = RedirectDamage(dd, nextTarget, false);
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

        /// <summary>
        /// Challenge-mode response: announces the outcome, then plays an ongoing card out of the
        /// trash when one is there.
        /// </summary>
        private IEnumerator ChallengeModeResponse(PhaseChangeAction phaseChange)
        {
            bool tryPlaying = true;
            string message = this.Card.Title + " plays an ongoing card from the Trash.";
            // The trash is checked before the message is sent so that the text matches what
            // happens; with no ongoing card, only the message is sent and tryPlaying stops the
            // revive.
            if (!this.TurnTaker.Trash.Cards.Any((Card c) => c.IsOngoing))
            {                  
                tryPlaying = false;
                message = "There are no ongoing cards in Iron Legacy's trash for him to play.";
            }

            IEnumerator coroutine;
            coroutine = this.GameController.SendMessageAction(message, Priority.Medium, this.GetCardSource(null));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            if (tryPlaying)
            {
                IEnumerator reviveCoroutine;
                reviveCoroutine = this.ReviveCardFromTrash(c => c.IsOngoing);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(reviveCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(reviveCoroutine);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
