/*
 * Defines the Sergeant Steel team's agent cards. Each is a FilterAgentCardController subclass that
 * adds its own passive triggers and implements FilterAbility, an extra effect that the character
 * card's end-of-turn response calls on the villain agent with the highest HP. Every FilterAbility
 * first sets the HasBeenActivated card property, and so does Infiltrationist's end-of-turn play,
 * so HasBeenActivatedThisTurn shows whether that agent acted this turn. Several agents protect or
 * boost "the character card or any agent" through the same Target/Source test. Every engine effect
 * is built as a coroutine and run the same way: it goes to GameController.StartCoroutine when
 * UseUnityCoroutines is set, and otherwise it is exhausted at once before yielding null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.SergeantSteelTeam
{
    /// <summary>
    /// Abstract base for every agent controller below. The character card reaches an agent's
    /// FilterAbility only through this type, so an agent's ability can be activated only if its
    /// controller derives from it.
    /// </summary>
    public abstract class FilterAgentCardController : CardController
    {
        public FilterAgentCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        /// <summary>
        /// Card-property key shared by all subclasses. Each FilterAbility sets it before doing
        /// anything else, and HasBeenActivatedThisTurn reads it back.
        /// </summary>
        protected const string HasBeenActivated = "HasBeenActivated";

        /// <summary>
        /// Reads back the flag set by FilterAbility or by Infiltrationist's end-of-turn play,
        /// limited to the current turn by HasBeenSetToTrueThisTurn.
        /// </summary>
        public bool HasBeenActivatedThisTurn()
        {
            return base.HasBeenSetToTrueThisTurn(HasBeenActivated);
        }

        /// <summary>
        /// Returns the agent's activated effect as a coroutine. Callers must drive the returned
        /// enumerator through the GameController like any other engine coroutine.
        /// </summary>
        public abstract IEnumerator FilterAbility();
    }

    /// <summary>
    /// Infiltrationist plays the top card of its deck at the end of its turn taker's turn. Its
    /// ability has a chosen equipment card destroyed.
    /// </summary>
    public class InfiltrationistCardController : FilterAgentCardController
    {
        public InfiltrationistCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.EndOfTurnPlayResponse, TriggerType.PlayCard);
        }

        private IEnumerator EndOfTurnPlayResponse(PhaseChangeAction p)
        {
            // The end-of-turn play also marks the agent as activated, so HasBeenActivatedThisTurn
            // is true afterwards even if FilterAbility was never called.
            this.SetCardPropertyToTrueIfRealAction(HasBeenActivated);

            IEnumerator coroutine = PlayTopCardOfDeck(TurnTakerController);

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

        public override IEnumerator FilterAbility()
        {
            this.SetCardPropertyToTrueIfRealAction(HasBeenActivated);

            // The decision maker chooses one card that passes IsEquipment, and
            // SelectAndDestroyCard destroys it.
            IEnumerator coroutine = SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => this.IsEquipment(c), "equipment"));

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

    /// <summary>
    /// Arsonator protects the character card and agents from fire, and its ability deals fire to
    /// every target.
    /// </summary>
    public class ArsonatorCardController : FilterAgentCardController
    {
        public ArsonatorCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override void AddTriggers()
        {
            // While Arsonator is in play, fire damage to the character card or to any agent is
            // blocked, and that includes Arsonator itself.
            this.AddImmuneToDamageTrigger(new Func<DealDamageAction, bool>(dd => dd.DamageType == DamageType.Fire && (dd.Target == this.CharacterCard || dd.Target.IsAgent)));
        }

        public override IEnumerator FilterAbility()
        {
            this.SetCardPropertyToTrueIfRealAction(HasBeenActivated);

            // Deals 2 fire from Arsonator to each card that is a target. The character card and
            // all agents fall under the immunity trigger above, so the damage lands only on the
            // other targets.
            IEnumerator coroutine = DealDamage(this.Card, (Card c) => c.IsTarget, 2, DamageType.Fire);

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

    /// <summary>
    /// Mega Gunner strikes back once per turn when a non-villain source damages the team, and its
    /// ability raises its own damage.
    /// </summary>
    public class MegaGunnerCardController : FilterAgentCardController
    {
        public MegaGunnerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        /// <summary>
        /// Per-turn flag for the retaliation. The trigger condition below checks the same text as a
        /// string literal, so the two must stay identical.
        /// </summary>
        private const string FirstDamageToAgentThisTurn = "FirstDamageToAgentThisTurn";

        public override void AddTriggers()
        {
            this.AddTrigger<DealDamageAction>(delegate(DealDamageAction dd)
			{
				// Passes only while the flag is unset this turn, and only when a non-villain card
				// that is a target actually dealt damage (DidDealDamage) to the character card or
				// an agent. After one retaliation, later hits in the same turn do not pass.
				return !base.HasBeenSetToTrueThisTurn("FirstDamageToAgentThisTurn") && dd.DamageSource.IsTarget && !dd.DamageSource.IsVillain && dd.DidDealDamage && dd.DamageSource.IsCard && (dd.Target == this.CharacterCard || dd.Target.IsAgent);
			}, new Func<DealDamageAction, IEnumerator>(this.FirstDamageDealtResponse), TriggerType.DealDamage, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false);
           
        }

        private IEnumerator FirstDamageDealtResponse(DealDamageAction dd)
        {
            // The flag is set here, in the response, so the trigger stays armed until a hit
            // actually lands and is answered.
            this.SetCardPropertyToTrueIfRealAction(FirstDamageToAgentThisTurn);

            // Returns 1 projectile damage to the card that dealt the hit.
            IEnumerator coroutine = DealDamage(this.Card, dd.DamageSource.Card, 1, DamageType.Projectile);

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
        public override IEnumerator FilterAbility()
        {
            this.SetCardPropertyToTrueIfRealAction(HasBeenActivated);

            // Adds +2 to damage dealt by this agent card only, until the start of this turn
            // taker's next turn. For example, its 1-damage retaliation deals 3 while the effect
            // lasts.
            var statusEffect = new IncreaseDamageStatusEffect(2);
            statusEffect.SourceCriteria.IsSpecificCard = base.Card;
            statusEffect.UntilStartOfNextTurn(this.TurnTaker);
            IEnumerator coroutine = AddStatusEffect(statusEffect, showMessage: true);

            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Sharpshooter makes the character card's damage irreducible, and its ability shoots the hero
    /// target with the highest HP.
    /// </summary>
    public class SharpshooterCardController : FilterAgentCardController
    {
        public SharpshooterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            // Matches only damage whose source is the character card. Sharpshooter's own ability
            // damage comes from this.Card, so it stays reducible.
            this.AddMakeDamageIrreducibleTrigger(new Func<DealDamageAction, bool>(dd => dd.DamageSource.Card == CharacterCard));
        }

        public override IEnumerator FilterAbility()
        {
            this.SetCardPropertyToTrueIfRealAction(HasBeenActivated);

            // The source is Sharpshooter itself, and the damage is 3 projectile to the highest-HP
            // hero target.
            IEnumerator coroutine = DealDamageToHighestHP(this.Card, 1, (Card c) => c.IsHero, 3, DamageType.Projectile);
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

    /// <summary>
    /// Battle Medic heals the team at the end of its turn. Its ability brings another agent out of
    /// the trash and then destroys Battle Medic.
    /// </summary>
    public class BattleMedicCardController : FilterAgentCardController
    {
        public BattleMedicCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.EndOfTurnHealResponse, TriggerType.GainHP);
        }

        /// <summary>
        /// This end-of-turn heal does not set HasBeenActivated, so it does not count as an
        /// activation for HasBeenActivatedThisTurn.
        /// </summary>
        private IEnumerator EndOfTurnHealResponse(PhaseChangeAction p)
        {
            // Heals 2 HP on the cards that pass the test (the character card or any agent), with
            // DecisionMaker handling any choice.
            IEnumerator coroutine = GainHP(this.DecisionMaker, (Card c) => c == this.CharacterCard || c.IsAgent, 2);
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

        public override IEnumerator FilterAbility()
        {
            this.SetCardPropertyToTrueIfRealAction(HasBeenActivated);

            // The trash is shuffled first, so the agent found by the reveal below depends on the
            // shuffled order rather than the order the trash was in.
            IEnumerator coroutine = ShuffleTrash(this.TurnTaker);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            List<Card> storedResults = new List<Card>() ;
            // Reveals trash cards until 1 agent turns up and puts it into play, and returns the
            // other revealed cards. Because shuffleAfterwards is false, the trash is not shuffled
            // again after the returns.
            coroutine = RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(this.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsAgent, "agent"), 1, shuffleAfterwards: false, storedResults: storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Battle Medic destroys itself only if the reveal stored a card. With no agent in the
            // trash, it stays in play.
            if(storedResults.FirstOrDefault() != null)
            {
                coroutine = DestroyCard(this.Card);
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

    /// <summary>
    /// Bomb Specialist adds a fire follow-up to the character card's projectile hits, and its
    /// ability strikes with projectile and then fire.
    /// </summary>
    public class BombSpecialistCardController : FilterAgentCardController
    {
        public BombSpecialistCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 2);
        }

        public override void AddTriggers()
        {
            // Qualifies only for projectile damage from the character card that actually dealt
            // damage. For example, Sergeant Steel's end-of-turn 2 projectile to a hero is followed
            // by 2 fire to the same hero. The follow-up is fire, so it cannot set this trigger off
            // again.
            this.AddTrigger<DealDamageAction>(dd => dd.DamageSource.Card == CharacterCard && dd.DamageType == DamageType.Projectile && dd.DidDealDamage,
                ProjectileDamageResponse, TriggerType.DealDamage, TriggerTiming.After);
        }

        private IEnumerator ProjectileDamageResponse(DealDamageAction dd)
        {
            IEnumerator coroutine = DealDamage(CharacterCard, dd.Target, 2, DamageType.Fire);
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

        public override IEnumerator FilterAbility()
        {
            this.SetCardPropertyToTrueIfRealAction(HasBeenActivated);

            // Both instances come from the agent card, not the character card, so neither one sets
            // off the fire follow-up above. The target here is null, and the targets are picked by
            // DealMultipleInstancesOfDamageToHighestHP from the hero test.
            List<DealDamageAction> damageList = new List<DealDamageAction>();
            damageList.Add(new DealDamageAction(this.GetCardSource(), new DamageSource(this.GameController, this.Card), null, 2, DamageType.Projectile));
            damageList.Add(new DealDamageAction(this.GetCardSource(), new DamageSource(this.GameController, this.Card), null, 2, DamageType.Fire));

            IEnumerator coroutine = DealMultipleInstancesOfDamageToHighestHP(damageList, (Card c) => c.IsHero, 1, 2);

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

    /// <summary>
    /// Field Inventor boosts the team's damage while in play. Its ability discards villain cards to
    /// power up the character card's next hit.
    /// </summary>
    public class FieldInventorCardController : FilterAgentCardController
    {
        public FieldInventorCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override void AddTriggers()
        {
            // Adds +1 to damage whose source card is the character card or any agent. IsCard is
            // checked before DamageSource.Card is read, so damage from sources that are not cards
            // is excluded.
            this.AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsCard && (dd.DamageSource.Card == this.CharacterCard || dd.DamageSource.Card.IsAgent), 1);
        }

        public override IEnumerator FilterAbility()
        {
            this.SetCardPropertyToTrueIfRealAction(HasBeenActivated);

            var storedResults = new List<MoveCardAction>();
            // Discards the top 2 cards of a villain deck chosen through DecisionMaker, with this
            // turn taker responsible. Each move is recorded in storedResults for the count below.
            IEnumerator coroutine = this.DiscardTopCards(this.DecisionMaker, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsVillain, "villain"), (TurnTaker tt) => tt.Deck, 2, storedResultsMove: storedResults, responsibleTurnTaker: TurnTaker);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Counts the discarded cards that are one-shots. For example, one one-shot and one
            // other card gives 1.
            IEnumerable<MoveCardAction> ongoingsDiscarded = from mc in storedResults
                                                            where mc.CardToMove.IsOneShot
                                                            select mc;
            // If no one-shot was discarded, no status effect is added.
            if (ongoingsDiscarded != null && ongoingsDiscarded.Count() > 0)
            {
                // The increase equals the one-shot count and applies to the character card's
                // damage for one use only. For example, 2 one-shots make its next damage 2 higher.
                var statusEffect = new IncreaseDamageStatusEffect(ongoingsDiscarded.Count());
                statusEffect.SourceCriteria.IsSpecificCard = base.CharacterCard;
                statusEffect.NumberOfUses = 1;
                coroutine = base.AddStatusEffect(statusEffect, showMessage: true);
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

    /// <summary>
    /// Espionagent shields the team from non-hero damage. Its ability punishes a hero whose top
    /// deck card is a one-shot.
    /// </summary>
    public class EspionagentCardController : FilterAgentCardController
    {
        public EspionagentCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override void AddTriggers()
        {
            // Blocks damage to the character card or any agent when the source is a target that is
            // not a hero. Damage from hero sources, and from sources that are not targets, still
            // gets through.
            this.AddImmuneToDamageTrigger((DealDamageAction dd) => !dd.DamageSource.IsHero && dd.DamageSource.IsTarget && (dd.Target == this.CharacterCard || dd.Target.IsAgent));
        }

        public override IEnumerator FilterAbility()
        {
            this.SetCardPropertyToTrueIfRealAction(HasBeenActivated);

            var storedResults = new List<SelectLocationDecision>();
            // DecisionMaker picks one deck owned by a hero turn taker, and the decision is stored
            // in storedResults.
            IEnumerator coroutine = this.SelectADeck(this.DecisionMaker, SelectionType.DiscardFromDeck, (Location l) => l.OwnerTurnTaker.IsHero, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            var selectedLocation = storedResults.FirstOrDefault();
            // The ability ends here if no decision was stored or no location was selected.
            if (selectedLocation != null && selectedLocation.SelectedLocation.Location != null)
            {
                var discardedCardResults = new List<MoveCardAction>();
                // Discards the top card of the chosen deck with this turn taker responsible. The
                // filter that always returns true accepts whatever card is on top.
                coroutine = DiscardTopCard(selectedLocation.SelectedLocation.Location, discardedCardResults, TurnTaker, (Card c) => true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                var cardDiscarded = discardedCardResults.FirstOrDefault();
                // Damage follows only if a card was actually moved and that card is a one-shot.
                // Any other card ends the ability.
                if (cardDiscarded != null && cardDiscarded.CardToMove != null && cardDiscarded.CardToMove.IsOneShot)
                {
                    // A hero with one character card takes 2 projectile on it directly. A hero
                    // with several character cards needs a choice among them.
                    if (!cardDiscarded.CardToMove.Owner.HasMultipleCharacterCards)
                    {
                        coroutine = DealDamage(this.Card, cardDiscarded.CardToMove.Owner.CharacterCard, 2, DamageType.Projectile);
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
                    else
                    {
                        // The choice is limited to the discarded card's owner's character cards
                        // that are neither incapacitated nor out of the game.
                        coroutine = SelectTargetAndDealDamage(this.Card, 2, DamageType.Projectile, additionalCriteria: (Card c) => c.Owner == cardDiscarded.CardToMove.Owner && c.IsCharacter && !c.IsIncapacitatedOrOutOfGame);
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
    }
}
