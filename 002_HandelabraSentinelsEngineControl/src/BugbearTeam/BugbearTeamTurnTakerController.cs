/*
 * Scripts the Bugbear villain-team deck: the turn-taker controller starts the game with Blood
 * Scent in play, the character card drives the main loop, and the remaining classes each script
 * one card. On its front side Bugbear hits harder for each incapacitated character and heals by
 * the damage it deals. At the end of its turn it strikes the highest-HP hero target, then moves
 * Blood Scent from its play area to sit next to that target. Blood Scent acts at the start of
 * Bugbear's turn and then goes back to the play area, the only place the end-of-turn move will
 * take it from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BugbearTeam
{
	public class BugbearTeamTurnTakerController : TurnTakerController
	{
		public BugbearTeamTurnTakerController(TurnTaker turnTaker, GameController gameController)
			: base(turnTaker, gameController)
		{
		}

		public override IEnumerator StartGame()
		{
            // Blood Scent is found only by the string "BloodScent". The character card's move step
            // and AskIfCardIsIndestructible look it up by the same identifier, so a rename must
            // change all three.
            IEnumerator coroutine = PutCardIntoPlay_ShuffleDeck("BloodScent");
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
        }
	}

    /// <summary>
    /// Bugbear's character card. Flipping it swaps the front-side damage, heal and Blood Scent
    /// triggers for a single start-of-turn heal for villain targets.
    /// </summary>
    public class BugbearTeamCharacterCardController : VillainTeamCharacterCardController
    {
        public BugbearTeamCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Adds this controller to the MakesIndestructible list; AskIfCardIsIndestructible
            // below supplies the answer, which is true only for Blood Scent.
            base.AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
            // Shows a count of incapacitated characters, the same number the front-side damage
            // bonus adds.
            this.SpecialStringMaker.ShowNumberOfCards(new LinqCardCriteria((Card c) => c.IsIncapacitated, "incapacitated character"));
        }

        public override void AddSideTriggers()
        {
            // The trigger set is chosen from IsFlipped at the time AddSideTriggers runs.
            if (!Card.IsFlipped)
            {
                // The bonus is recounted for every damage instance from Bugbear: with two
                // incapacitated characters, a 2-damage hit becomes 4. FindCardsWhere has no owner
                // filter here, so any incapacitated card counts.
                AddSideTrigger(AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.CharacterCard), (DealDamageAction p) => this.FindCardsWhere((Card c) => c.IsIncapacitated).Count()));
                // After Bugbear deals damage it regains the amount dealt; for example, a 4-damage
                // hit heals 4. DidDealDamage skips instances that dealt nothing, and the
                // IsBeingDestroyed check keeps a character card that is being destroyed from
                // healing.
                AddSideTrigger(AddTrigger((DealDamageAction dd) => !CharacterCardController.IsBeingDestroyed && dd.DamageSource.IsSameCard(this.CharacterCard) && dd.DidDealDamage, RegainHPDamageDealtResponse, TriggerType.GainHP, TriggerTiming.After));

                // Fires only at the end of Bugbear's own turn and runs the strike-and-move
                // response below.
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DealDamageAndMoveCardResponse), TriggerType.DealDamage, null));
            }
            else
            {
                // Flipped side: at the start of Bugbear's turn, villain cards matching the
                // criteria regain 1 HP through the engine's GainHP helper, with DecisionMaker
                // passed along.
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => GainHP(DecisionMaker, (Card c) => c.IsVillain, 1), TriggerType.GainHP));
            }
            
        }

        /// <summary>
        /// Runs the strike first and the Blood Scent move second. The move needs Blood Scent to be
        /// in Bugbear's play area, which is where BloodScentCardController puts it back after
        /// acting.
        /// </summary>
        private IEnumerator DealDamageAndMoveCardResponse(PhaseChangeAction p)
        {
            // Bugbear deals 2 melee damage to 1 hero target with the highest HP.
            IEnumerator coroutine = DealDamageToHighestHP(this.CharacterCard, 1, new Func<Card, bool>((Card c) => c.IsHero), 2, DamageType.Melee);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }
            Card blood = this.FindCard("BloodScent");
            // If Blood Scent is already next to a card, its Location is not the play area and it
            // stays put. If it has no game text, it is also left alone.
            if (blood.IsInPlayAndHasGameText && blood.Location == this.TurnTaker.PlayArea)
            {
                List<Card> card = new List<Card>();
                card.Add(blood);
                // The message coroutine is not run here; it is handed to the highest-HP search
                // below.
                IEnumerator message = SendMessage("Blood Scent moves next to the hero target with the highest HP...", Priority.High, card, false);
                List<Card> storedResults = new List<Card>();
                // Stores the single highest-HP hero target in storedResults. The list stays empty
                // when there is none, which the null check below handles.
                IEnumerator moveCoroutine = FindTargetWithHighestHitPoints(1, (Card c) => c.IsHero, storedResults, null, false, message);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(moveCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(moveCoroutine);
                }
                if (storedResults.FirstOrDefault() != null)
                {
                    Card highestHero = storedResults.FirstOrDefault<Card>();
                    // Placing Blood Scent in the target's NextToLocation is what lets
                    // BloodScentCardController reach that target through GetCardThisCardIsNextTo.
                    moveCoroutine = base.MoveCard(blood, highestHero.NextToLocation, false, false, false, true, false, null, null, null, false, false, false);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(moveCoroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(moveCoroutine);
                    }
                }
            }
        }

        /// <summary>
        /// Heals Bugbear by dd.Amount, the damage recorded on the action when this after-trigger
        /// runs.
        /// </summary>
        private IEnumerator RegainHPDamageDealtResponse(DealDamageAction dd)
        {
            IEnumerator coroutine = GainHP(this.CharacterCard, dd.Amount);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }
        }

        /// <summary>
        /// Only Blood Scent is made indestructible, and only in advanced mode while Bugbear's front
        /// side is up. Every other case returns false.
        /// </summary>
        public override bool AskIfCardIsIndestructible(Card card)
        {
            if (this.TurnTaker.IsAdvanced && !this.CharacterCard.IsFlipped && card.Identifier == "BloodScent")
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// At the start of Bugbear's turn, Blood Scent punishes the target it sits next to unless a
    /// hero discards two cards. It then returns to Bugbear's play area, ready for the character
    /// card's end-of-turn move.
    /// </summary>
    public class BloodScentCardController : CardController
    {
        public BloodScentCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, this.DealDamageOrDiscardResponse, TriggerType.DealDamage, null);
        }

        private IEnumerator DealDamageOrDiscardResponse(PhaseChangeAction p)
        {
            // IsNextToCard is checked first so that GetCardThisCardIsNextTo is only called when
            // Blood Scent sits next to some card. A non-target neighbour falls through to the else
            // branch.
            if (Card.Location.IsNextToCard && GetCardThisCardIsNextTo().IsTarget)
            {
                List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
                // Asks a hero to discard, with 0 and 2 passed as the discard counts. The resulting
                // discard actions are collected in storedResults for the check below.
                IEnumerator coroutine = SelectHeroToDiscardCards(null, 0, 2, false, true, false, null,null, null, storedResults);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
                // Fewer than 2 discards, including none, makes Bugbear deal 3 melee damage to the
                // card Blood Scent is next to. For example, discarding just 1 card still triggers
                // the hit.
                if (!DidDiscardCards(storedResults, 2))
                {
                    Log.Debug("Less than 2 cards were discarded.");
                    coroutine = DealDamage(CharacterCard, GetCardThisCardIsNextTo(), 3, DamageType.Melee);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                    }
                }
                // Returns to the play area whether or not the damage happened, so the end-of-turn
                // move can pick Blood Scent up again.
                coroutine = MoveCard(Card, TurnTaker.PlayArea, false, false, false, false, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }

            }
            else if (Card.Location != TurnTaker.PlayArea)
            {
                // Reached when Blood Scent is next to a non-target or otherwise outside the play
                // area: it moves back with no other effect. If it is already in the play area,
                // nothing happens.
                Log.Debug("Blood Scent is not next to a target.");
                IEnumerator coroutine = MoveCard(Card, TurnTaker.PlayArea, false, false, false, false, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }

        }
    }

    public class AmmitCardController : CardController
    {
        public AmmitCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the end of Bugbear's turn, Ammit deals 3 melee damage to the hero target with the
            // highest HP.
            AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => c.IsHero, TargetType.HighestHP, 3, DamageType.Melee, false, false, 1, 1);
            // While "RaCharacter" is active, every fire damage instance is reduced by 2, because
            // the criteria checks neither the source nor the target.
            AddReduceDamageTrigger((DealDamageAction dd) => IsHeroActiveInThisGame("RaCharacter") && dd.DamageType == DamageType.Fire, 2);
        }
    }

    public class CueballCardController : CardController
    {
        public CueballCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the end of Bugbear's turn, Cueball deals 2 projectile damage to 1 hero target
            // picked by the most-cards-in-play helper.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => base.DealDamageToMostCardsInPlay(base.Card, 1, new LinqCardCriteria((Card c) => c.IsHero, "hero"), 2, DamageType.Projectile), TriggerType.DealDamage);
            // While "GuiseCharacter" is active, damage whose source is an environment target is
            // redirected to the Guise card. FindCard runs when a redirect happens, not when the
            // trigger is registered.
            AddRedirectDamageTrigger((DealDamageAction dd) => IsHeroActiveInThisGame("GuiseCharacter") && dd.DamageSource.IsEnvironment && dd.DamageSource.IsTarget, () => FindCard("GuiseCharacter"));
        }
    }

    public class FeralBrawnCardController : CardController
    {
        public FeralBrawnCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Adds 1 to all damage from Bugbear and stacks with the character card's incapacitated
            // bonus. With one incapacitated character, a 2-damage strike becomes 4, and the
            // heal-on-damage trigger then restores 4.
            this.AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.CharacterCard), 1);
            // Reduces damage dealt to Bugbear's character card by 1.
            AddReduceDamageTrigger((Card c) => c == CharacterCard, 1);
        }
    }

    public class EasyPreyCardController : CardController
    {
        public EasyPreyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, this.DestroyEnvironmentTargetsAndRegainHPResponse, TriggerType.DestroyCard, null);
        }

        private IEnumerator DestroyEnvironmentTargetsAndRegainHPResponse(PhaseChangeAction p)
        {
            List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
            // HitPoints is a nullable int, so for environment cards with no HP the comparison is
            // false and they never match. Only environment targets with 3 or less HP are passed to
            // DestroyCards.
            IEnumerator coroutine = DestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment && c.HitPoints <= 3, "environment targets with 3 or fewer HP"), false, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            // Counts only destructions that actually happened to targets. For example, if three
            // cards match and one is not destroyed, Bugbear regains 2.
            int count = storedResults.Where(d => d.CardToDestroy.Card.IsTarget && d.WasCardDestroyed).Count();
            // When nothing was destroyed, no HP gain is started at all.
            if (count > 0)
            {
                coroutine = GainHP(CharacterCard, count);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }

            }
        }
    }

    public class ExhaustingPursuitCardController : CardController
    {
        public ExhaustingPursuitCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            List<DealDamageAction> storedResults = new List<DealDamageAction>();
            // Hits 1 non-villain target with the highest HP for 3 melee damage. Because the test
            // is !IsVillain, environment targets can also be chosen.
            IEnumerator coroutine = DealDamageToHighestHP(CharacterCard, 1, (Card c) => !c.IsVillain, 3, DamageType.Melee, false, false, storedResults, 1, null, null, true);
            if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); }
            else { GameController.ExhaustCoroutine(coroutine); }

            DealDamageAction damage = storedResults.FirstOrDefault<DealDamageAction>();
            // Checked after the hit. A target at 14 HP drops to 11 and then deals 2 psychic damage
            // to itself, while one at 12 drops to 9 and does not. A null HitPoints skips the extra
            // damage.
            if (damage != null && damage.Target.HitPoints.HasValue && (damage.Target.HitPoints.Value >= 10))
            {
                coroutine = DealDamageToSelf((Card c) => c == damage.Target, 2, DamageType.Psychic);
                if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); }
                else { GameController.ExhaustCoroutine(coroutine); }
            }
        }
    }

    public class PredatorsPatternCardController : CardController
    {
        public PredatorsPatternCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            List<Card> playedCards = new List<Card>();
            // Reveals from Bugbear's deck with the ongoing criteria and a count of 1. Any card the
            // helper puts into play is added to playedCards.
            IEnumerator coroutine = RevealCards_PutSomeIntoPlay_DiscardRemaining(base.TurnTaker.Deck, new int?(), new LinqCardCriteria(c => c.IsOngoing, "ongoing"), true, null, playedCards, null, false, new int?(1));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            // An empty playedCards means no ongoing card entered play. The message is shown first,
            // then Bugbear deals 2 melee damage to the highest-HP hero target.
            if (playedCards.FirstOrDefault<Card>() == null)
            {
                coroutine = SendMessage("No ongoing card was revealed, so " + CharacterCard.Title + " deals 2 melee damage to the hero target with the highest HP.", Priority.Low, null, true);
                IEnumerator damageCoroutine = DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, 2, DamageType.Melee);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                    yield return GameController.StartCoroutine(damageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    GameController.ExhaustCoroutine(damageCoroutine);
                }
            }
        }
    }

    public class QuetzalcoatlCardController : CardController
    {
        public QuetzalcoatlCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the end of Bugbear's turn, deals 2 infernal damage to hero targets chosen by
            // highest HP.
            AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => c.IsHero, TargetType.HighestHP, 2, DamageType.Infernal, false, false, 1, H);
            // While "TheSentinels" is active, all damage to hero targets becomes irreducible, not
            // only Quetzalcoatl's own.
            AddMakeDamageIrreducibleTrigger((DealDamageAction dd) => IsTurnTakerActiveInThisGame("TheSentinels") && dd.Target.IsHero);
        }
    }

    public class StonesSacrificeCardController : CardController
    {
        public StonesSacrificeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            List<Card> lowestTarget = new List<Card>();
            // Excludes cards by Identifier rather than by reference, so any card sharing the
            // character card's identifier is skipped too.
            IEnumerator coroutine = GameController.FindTargetWithLowestHitPoints(1, (Card c) =>  c.IsVillain && c.Identifier != CharacterCard.Identifier, lowestTarget,cardSource: null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            // With no other villain target, only the message in the else branch runs.
            Card lowest = lowestTarget.FirstOrDefault<Card>();
            if (lowest != null)
            {
                List<DealDamageAction> storedResults = new List<DealDamageAction>();
                coroutine = DealDamage(this.CharacterCard, lowest, 2, DamageType.Infernal, storedResults:storedResults);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
                DealDamageAction damage = storedResults.FirstOrDefault<DealDamageAction>();
                // Both the DestroyCardAction and its WasCardDestroyed flag must be set. The top
                // card is played only if the damaged target was actually destroyed.
                if (damage != null && damage.DestroyCardAction != null && damage.DestroyCardAction.WasCardDestroyed)
                {
                    coroutine = PlayTopCardOfDeck(TurnTakerController, false, 2);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                    }
                }
            }
            else
            {
                coroutine = SendMessage("There are no villain targets other than Bugbear.", Priority.Low, null, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }
        }
    }

    public class UnpredictablePowersCardController : CardController
    {
        public UnpredictablePowersCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Destroys one ongoing card owned by Bugbear's turn taker, selected through
            // DecisionMaker. Then Bugbear regains 4 HP and its trash is shuffled into its deck, in
            // that order.
            IEnumerator destroyCoroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsOngoing && c.Owner == TurnTaker, "ongoing Bugbear"), false);
            IEnumerator gainHPCoroutine = GainHP(CharacterCard, 4);
            IEnumerator shuffleCoroutine = ShuffleTrashIntoDeck(TurnTaker);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyCoroutine);
                yield return GameController.StartCoroutine(gainHPCoroutine);
                yield return GameController.StartCoroutine(shuffleCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyCoroutine);
                GameController.ExhaustCoroutine(gainHPCoroutine);
                GameController.ExhaustCoroutine(shuffleCoroutine);
            }
            yield break;
        }
    }

    public class WoundingSlashCardController : CardController
    {
        public WoundingSlashCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            List<DealDamageAction> storedResults = new List<DealDamageAction>();
            // Deals 4 melee damage to the non-villain target with the highest HP and keeps the
            // damage action in storedResults.
            IEnumerator coroutine = DealDamageToHighestHP(CharacterCard, 1, c => !c.IsVillain, 4, DamageType.Melee, storedResults: storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            DealDamageAction damage = storedResults.FirstOrDefault<DealDamageAction>();
            if (damage != null)
            {
                Card target = storedResults.FirstOrDefault<DealDamageAction>().Target;
                // Only a hero character card forces a discard, made by the controller of the hero
                // that owns it. Environment targets and other hero cards cause no discard.
                if (target != null && target.IsHeroCharacterCard)
                {
                    HeroTurnTakerController httc = FindHeroTurnTakerController(target.Owner.ToHero());
                    coroutine = SelectAndDiscardCard(httc, false);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                    }
                }
            }
        }
    }
}
