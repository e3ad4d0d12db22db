/*
 * This villain character card behaves differently on each side. On the front, it cannot be
 * destroyed while a villain relic with game text is in play. At the end of its turn it hits the
 * highest-HP hero twice for H - 2, and a destroy attempt instead destroys the lowest-HP relic and
 * flips the card. On the back, damage that would be lethal while a relic is in play is cancelled,
 * the highest-HP relic is destroyed and the card flips. Its back-side end-of-turn attack targets
 * the lowest-HP hero and then heals. Flipping to the back sets HP to 20.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class ApostateCharacterCardController : VillainCharacterCardController
    {
        /// <summary>
        /// The front side refuses destruction while IsRelicInPlay holds. The back side, or a front
        /// side with no qualifying relic in play, can be destroyed normally.
        /// </summary>
        public override bool CanBeDestroyed
        {
            get
            {
                if (!Card.IsFlipped && IsRelicInPlay())
                    return false;
                return true;
            }
        }

        /// <summary>
        /// This returns the engine's uniqueness check on relic hit points: lowest on the front and
        /// highest on the back. These match the relic picked by DestroyAttempted and by
        /// DestroyRelicAndFlipCharacterCardResponse respectively.
        /// </summary>
        public override bool AllowFastCoroutinesDuringPretend
        {
            get
            {
                if (!this.Card.IsFlipped)
                    return GameController.IsLowestHitPointsUnique(c => c.IsRelic);
                else
                    return GameController.IsHighestHitPointsUnique(c => c.IsRelic, 1);
            }
        }

        public ApostateCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Both special strings are registered once. Their Condition lambdas read the current
            // flip state, so only the one for the active side's damage target is shown.
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1).Condition = () => !this.CharacterCard.IsFlipped;
            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1).Condition = () => this.CharacterCard.IsFlipped;
        }

        public override void AddTriggers()
        {
            base.AddTriggers();
            // In challenge games, every demon entering play makes the top villain card play
            // afterward. It is added here rather than as a side trigger, so it stays active on
            // both sides.
            if (IsGameChallenge)
            {
                Func<CardEntersPlayAction, bool> demonCriteria = (CardEntersPlayAction p) => p.CardEnteringPlay.IsDemon;
                AddTrigger<CardEntersPlayAction>(demonCriteria, PlayTheTopCardOfTheVillainDeckWithMessageResponse, new TriggerType[] { TriggerType.PlayCard }, TriggerTiming.After, null, false, true);
            }
        }

        /// <summary>
        /// Side triggers are built for the current side only. The front gets just its end-of-turn
        /// attack. The back gets lethal-damage interception, its own attack and, in advanced games,
        /// a demon-destroyed trigger. Defeat triggers are added for either side.
        /// </summary>
        public override void AddSideTriggers()
        {
            if (!this.Card.IsFlipped)
            {
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DealFrontDamageResponse, TriggerType.DealDamage));

            }
            else {
                // This runs before damage resolves, and only when the hit would take the card to
                // zero or below while a relic is in play. For example, 5 damage against 5 HP
                // qualifies, but 4 against 5 does not.
                AddSideTrigger(AddTrigger((DealDamageAction dd) => dd.Target == this.Card && dd.Amount >= dd.Target.HitPoints.Value && IsRelicInPlay(), DestroyRelicAndFlipCharacterCardResponse, new TriggerType[] { TriggerType.DestroyCard, TriggerType.FlipCard }, TriggerTiming.Before, null, false, true));
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DealBackDamageResponse, TriggerType.DealDamage));
                if (base.GameController.Game.IsAdvanced)
                {
                    // WasCardDestroyed filters out destroy attempts that did not actually remove
                    // the demon.
                    Func<DestroyCardAction, bool> demonCriteria = (DestroyCardAction d) => d.CardToDestroy.Card.IsDemon && d.WasCardDestroyed;
                    AddSideTrigger(AddTrigger(demonCriteria, PlayTheTopCardOfTheVillainDeckWithMessageResponse, TriggerType.PlayCard, TriggerTiming.After, ActionDescription.Unspecified, false, true));
                }
            }
            AddDefeatedIfDestroyedTriggers(false);
        }

        /// <summary>
        /// This is the front-side end-of-turn attack: two damage instances sent to one hero target
        /// ranked highest by HP. With H of 4, that is 2 melee followed by 2 infernal.
        /// </summary>
        private IEnumerator DealFrontDamageResponse(PhaseChangeAction p)
        {
            List<DealDamageAction> dealDamage = new List<DealDamageAction>();
            dealDamage.Add(new DealDamageAction(GetCardSource(null), new DamageSource(base.GameController, this.CharacterCard), null, H - 2, DamageType.Melee));
            dealDamage.Add(new DealDamageAction(GetCardSource(null), new DamageSource(base.GameController, this.CharacterCard), null, H - 2, DamageType.Infernal));
            IEnumerator coroutine = DealMultipleInstancesOfDamageToHighestHP(dealDamage, (Card c) => c.IsHero, 1, 1);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }
        }

        private IEnumerator DealBackDamageResponse(PhaseChangeAction p)
        {
            // The back side hits the lowest-HP hero for H - 2 melee. The card then gains H + 2
            // only if it is still flipped once that damage has resolved; with H of 4, that is 2
            // damage then 6 HP.
            IEnumerator damage = base.DealDamageToLowestHP(this.Card, 1, (Card c) => c.IsHero, H - 2, DamageType.Melee);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(damage);
            }
            else
            {
                this.GameController.ExhaustCoroutine(damage);
            }
            if (this.Card.IsFlipped)
            {
                IEnumerator gain = base.GainHP(this.Card, H + 2);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(gain);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(gain);
                }
            }
        }

        /// <summary>
        /// This runs when something tries to destroy the card. It destroys the lowest-HP villain
        /// relic, if one is found, and then flips this card either way.
        /// </summary>
        public override IEnumerator DestroyAttempted(DestroyCardAction action)
        {
            List<Card> storedResults = new List<Card>();
            IEnumerator coroutine = base.FindTargetWithLowestHitPoints(1, (Card c) => c.IsVillain && c.IsRelic, storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }
            // An empty result means no villain relic target was found, so only the flip happens.
            if (storedResults.Count() > 0)
            {
                Card card = storedResults.First();
                coroutine = base.DestroyCard(card, false);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
            }
            coroutine = FlipCard(this, null, false);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        /// <summary>
        /// This is the back-side lethal-damage response. The damage is cancelled first, so the card
        /// survives while the relic is removed and the flip happens.
        /// </summary>
        private IEnumerator DestroyRelicAndFlipCharacterCardResponse(DealDamageAction action)
        {
            IEnumerator cancel = CancelAction(action, true, true);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(cancel);
            }
            else
            {
                this.GameController.ExhaustCoroutine(cancel);
            }
            List<Card> storedResults = new List<Card>();
            // Unlike the front side's destroy attempt, this picks the highest-HP villain relic.
            IEnumerator coroutine = base.FindTargetWithHighestHitPoints(1, (Card c) => c.IsVillain && c.IsRelic, storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }
            if (storedResults.Count() > 0)
            {
                Card card = storedResults.First();
                coroutine = DestroyCard(card, false);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
            }
            coroutine = FlipCard(this, null, false);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        /// <summary>
        /// Base flip handling runs first. When the card has just turned to its back side, its HP is
        /// set to 20.
        /// </summary>
        public override IEnumerator AfterFlipCardImmediateResponse()
        {
            IEnumerator coroutine = base.AfterFlipCardImmediateResponse();
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }
            if (this.Card.IsFlipped)
            {
                coroutine = base.SetHP(this.CharacterCard, 20);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }

        /// <summary>
        /// This is shared by CanBeDestroyed and the back-side lethal-damage trigger. Only villain
        /// relics in play with game text count.
        /// </summary>
        private bool IsRelicInPlay()
        {
            return base.GameController.FindCardsWhere((Card c) => c.IsVillain && c.IsRelic && c.IsInPlayAndHasGameText, true).Count() > 0;
        }
    }
}
