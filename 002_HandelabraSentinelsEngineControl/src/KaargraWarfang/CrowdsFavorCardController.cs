using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels;
using System.Collections.Generic;
using System;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    /// <summary>
    /// Tracks favor for both sides. Heroes fill the hero pool and villains fill the Bloodsworn
    /// Favor pool, and either pool reaching 20 ends the game.
    /// </summary>
    public class CrowdsFavorCardController : BloodswornCardController
    {
        public const string GainedMultipleFavorThisTurn = "GainedMultipleFavorThisTurn";
        public CrowdsFavorCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The first time each turn that a hero deals 2 or more non-hero targets 2 or more damage, add a token to their pool
            this.AddTrigger((DealDamageAction dd) => dd.DamageSource.IsHero && dd.DamageSource.IsTarget &&
                dd.DamageSource.IsCard && !HasBeenSetToTrueThisTurn(GetMultipleFavorEntryKey(dd.DamageSource.Card)) &&
                HasDealtTwoOrMoreDamageToMultipleNonHeroTargetsInASingleTurn(dd.DamageSource.Card, (Card c) => !c.IsHero),
                (DealDamageAction dd) => SetToTrueAndAddTokensToPool(dd.DamageSource.Card),
                TriggerType.AddTokensToPool, TriggerTiming.After);

            // Each time a hero target deals 4 or more damage to a non-hero target, add 1 token to the hero pool.
            this.AddTrigger((DealDamageAction dd) => dd.DidDealDamage && dd.DamageSource.IsHero && dd.DamageSource.IsTarget &&
                !dd.Target.IsHero && dd.Amount >= 4,
                (DealDamageAction dd) => AddTokensToPool(HeroFavorPool, 1),
                TriggerType.AddTokensToPool, TriggerTiming.After);

            // Each time a hero target destroys a non-hero target, add 1 token to the hero pool.
            this.AddTrigger((DestroyCardAction d) => d.WasCardDestroyed && !d.CardToDestroy.Card.IsHero && d.CardToDestroy.Card.IsTarget &&
                d.CardSource != null && d.CardSource.Card.ResponsibleTarget != null && d.CardSource.Card.ResponsibleTarget.IsHero,
                (DestroyCardAction d) => AddTokensToPool(HeroFavorPool, 1),
                TriggerType.AddTokensToPool, TriggerTiming.After);

            // Each time a Title Card is moved under a hero target, add 1 token to the hero pool.
            this.AddTrigger((MoveCardAction m) => m.CardToMove.IsTitle && m.Destination.IsBelowCard && m.Destination.OwnerCard.IsHero &&
                m.Destination.OwnerCard.IsTarget,
                (MoveCardAction d) => AddTokensToPool(HeroFavorPool, 1),
                TriggerType.AddTokensToPool, TriggerTiming.After);

            // The Heroes Win!
            this.AddTrigger((GameAction t) => (t is ModifyTokensAction || (t is FlipCardAction && (t as FlipCardAction).CardToFlip.Card.IsVillain && !(t as FlipCardAction).CardToFlip.Card.IsFlipped)) &&
                HeroFavorPool.CurrentValue >= 20, (GameAction t) => GameOverResponse(true), TriggerType.GameOver, TriggerTiming.After);


            // The first time each turn that a villain deals 2 or more non-villain targets 2 or more damage, add a token to the Bloodsworn Favor pool
            this.AddTrigger((DealDamageAction dd) => dd.DamageSource.IsVillain && dd.DamageSource.IsTarget &&
                dd.DamageSource.IsCard && !HasBeenSetToTrueThisTurn(GetMultipleFavorEntryKey(dd.DamageSource.Card)) &&
                HasDealtTwoOrMoreDamageToMultipleNonHeroTargetsInASingleTurn(dd.DamageSource.Card, (Card c) => !c.IsVillain),
                (DealDamageAction dd) => SetToTrueAndAddTokensToPool(dd.DamageSource.Card),
                TriggerType.AddTokensToPool, TriggerTiming.After);

            // Each time a villain target deals 4 or more damage to a non-villain target, add 1 token to the Bloodsworn Favor pool.
            this.AddTrigger((DealDamageAction dd) => dd.DidDealDamage && dd.DamageSource.IsVillain && dd.DamageSource.IsTarget &&
                !dd.Target.IsVillain && dd.Amount >= 4,
                (DealDamageAction dd) => AddTokensToPool(BloodswornFavorPool, 1),
                TriggerType.AddTokensToPool, TriggerTiming.After);

            // Each time a villain target destroys a non-villain target, add 1 token to the Bloodsworn Favor pool.
            this.AddTrigger((DestroyCardAction d) => d.WasCardDestroyed && !d.CardToDestroy.Card.IsVillain && d.CardToDestroy.Card.IsTarget &&
                d.CardSource != null && d.CardSource.Card.ResponsibleTarget != null && d.CardSource.Card.ResponsibleTarget.IsVillain,
                (DestroyCardAction d) => AddTokensToPool(BloodswornFavorPool, 1),
                TriggerType.AddTokensToPool, TriggerTiming.After);

            // Each time a Title Card is moved under a villain target, add 1 token to the Bloodsworn Favor pool.
            this.AddTrigger((MoveCardAction m) => m.CardToMove.IsTitle && m.Destination.IsBelowCard && m.Destination.OwnerCard.IsVillain &&
                m.Destination.OwnerCard.IsTarget,
                (MoveCardAction d) => AddTokensToPool(BloodswornFavorPool, 1),
                TriggerType.AddTokensToPool, TriggerTiming.After);

            // The Villain Wins!
            this.AddTrigger((ModifyTokensAction t) => t.TokenPool == BloodswornFavorPool &&
                BloodswornFavorPool.CurrentValue >= 20, (ModifyTokensAction t) => GameOverResponse(false), TriggerType.GameOver, TriggerTiming.After);
        }

        /// <summary>
        /// This is true when the source has dealt 2 or more damage to at least two distinct
        /// matching targets this turn. Two hits on the same target count once because of Distinct.
        /// </summary>
        private bool HasDealtTwoOrMoreDamageToMultipleNonHeroTargetsInASingleTurn(Card damageSource, Func<Card, bool> targetCriteria)
        {
            // Entries with no source card are skipped so a null source never matches.
            return Journal.DealDamageEntriesThisTurn()
                .Where((DealDamageJournalEntry e) =>
                    e.SourceCard != null && e.SourceCard == damageSource && targetCriteria(e.TargetCard) && e.Amount >= 2)
                .Select((DealDamageJournalEntry c) => c.TargetCard)
                .Distinct()
                .Count() > 1;
        }

        /// <summary>
        /// The per-turn flag is set before the tokens are added, so responses to the token gain
        /// cannot trigger this award a second time for the same source.
        /// </summary>
        private IEnumerator SetToTrueAndAddTokensToPool(Card damageSource)
        {
            SetCardPropertyToTrueIfRealAction(GetMultipleFavorEntryKey(damageSource));
            IEnumerator coroutine = null;
            // If the source is neither hero nor villain, coroutine stays null.
            if (damageSource.IsHero)
            {
                coroutine = AddTokensToPool(HeroFavorPool, 1);
            }
            else if (damageSource.IsVillain)
            {
                coroutine = AddTokensToPool(BloodswornFavorPool, 1);
            }
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        /// <summary>
        /// The key combines the identifier with PlayIndex when it has one, so two plays of the same
        /// card get separate once-per-turn flags. For example, an identifier "X" with PlayIndex 3
        /// gives "GainedMultipleFavorThisTurnX3".
        /// </summary>
        private string GetMultipleFavorEntryKey(Card sourceCard)
        {
            string key = GainedMultipleFavorThisTurn + sourceCard.Identifier;
            if (sourceCard.PlayIndex != null)
            {
                key += sourceCard.PlayIndex.Value;
            }
            return key;
        }

        /// <summary>
        /// Both outcomes are premature results. A hero win here is therefore not cancelled by the
        /// flipped villain's block, which lets only PrematureVictory through.
        /// </summary>
        private IEnumerator GameOverResponse(bool didHeroesWin)
        {
            EndingResult er = didHeroesWin ? EndingResult.PrematureVictory : EndingResult.PrematureDefeat;
            string gameOverMessage = didHeroesWin ?
                "The heroes have won the favor of the crowd and rise as the champions of the Bloodsworn Colosseum!" :
                "The crowd cheers on in the Bloodsworn's favor as the heroes hang their heads in shame...";
            IEnumerator coroutine = GameOver(er, gameOverMessage);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }
    }
}
