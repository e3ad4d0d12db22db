/*
 * Cards for one hero deck, each as a controller that the engine runs through iterator coroutines:
 * one-shot cards act in Play, power cards act in UsePower, and lasting cards register triggers in
 * AddTriggers. Every step either runs under Unity's StartCoroutine or is drained at once with
 * ExhaustCoroutine, so the same code runs with or without Unity. Plating cards each carry a set of
 * damage types, and CheckPlatingCardController reads those sets from plating in play to build
 * damage, limit it and show status text. Component cards share one rule in their abstract base:
 * once the character card has taken 5 or more damage this turn since the component came out, the
 * component destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
	/// <summary>
	/// A plating card defined only by the damage types it hands to the PlatingCardController base.
	/// </summary>
	public class ElementalExochassisCardController : PlatingCardController
    {
        /// <summary>
        /// Passes four types (Cold, Fire, Lightning, Energy), none of which appear in
        /// TemporalShielding's set, so with both in play the checking cards see eight distinct
        /// types.
        /// </summary>
        public ElementalExochassisCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, new DamageType[] { DamageType.Cold, DamageType.Fire, DamageType.Lightning, DamageType.Energy })
        {
        }
    }
}

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
	/// <summary>
	/// A plating card whose only content is its damage-type set.
	/// </summary>
	public class TemporalShieldingCardController : PlatingCardController
    {
        /// <summary>
        /// Psychic, Infernal, Radiant and Sonic make up the other four types, so this set and
        /// ElementalExochassis's set do not overlap.
        /// </summary>
        public TemporalShieldingCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, new DamageType[] { DamageType.Psychic, DamageType.Infernal, DamageType.Radiant, DamageType.Sonic })
        {
        }
    }
}

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
	public class BioEngineeringBeamCardController : CardController
    {
        public BioEngineeringBeamCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        /// <summary>
        /// Two steps in a fixed order: an environment card is destroyed first, then a non-hero
        /// target takes damage, so the damage step always sees the board after the destruction.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            // The criteria accept only environment cards.
            IEnumerator destroyCoroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria(c => c.IsEnvironment, "environment", true), false);
            // Under Unity the sub-coroutine is yielded so it runs as its own frame-driven
            // coroutine. Otherwise it is drained at once and a single null is yielded, so the
            // caller still gets an iterator step.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyCoroutine);
                yield return null;
            }

            // The additionalCriteria rule keeps hero cards out of the selection: 2 energy damage
            // from the character card to one non-hero target.
            IEnumerator damageCoroutine = SelectTargetAndDealDamage(CharacterCard, 2, DamageType.Energy, additionalCriteria: (Card c) => !c.IsHero);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(damageCoroutine);
                yield return null;
            }
        }
    }
}

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
	/// <summary>
	/// Inherits the plating lookups, so both the power and the damage check follow whatever plating
	/// is in play at the time they run.
	/// </summary>
	public class DefensiveBlastCardController : CheckPlatingCardController
    {
        public DefensiveBlastCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Shows how many plating cards are in this hero's hand, which is the pool the power
            // discards from.
            SpecialStringMaker.ShowNumberOfCardsAtLocation(this.HeroTurnTaker.Hand, new LinqCardCriteria((Card c) => c.IsPlating, "plating", true));
            ShowDamageTypeReductionSpecialString();
        }
        /// <summary>
        /// Discards a plating card from hand, and only if that discard happened deals 1 damage of
        /// each distinct type covered by plating in play. For example, with only
        /// ElementalExochassis in play this makes four 1-damage instances: Cold, Fire, Lightning
        /// and Energy.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            // storedResults collects the discard outcome, so the next step can tell whether a card
            // was actually discarded.
            IEnumerator discardCoroutine = SelectAndDiscardCard(DecisionMaker, false, (Card c) => c.IsPlating, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(discardCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(discardCoroutine);
                yield return null;
            }

            // Without a successful discard the power ends here and sends no message.
            if (DidDiscardCards(storedResults))
            {
                IEnumerable<PlatingCardController> platingControllers = GetPlatingCardControllers();
                // GetPlatingCardControllers returns null rather than an empty sequence when no
                // plating is in play, so this null check is the empty case.
                if (platingControllers != null)
                {
                    // Distinct keeps one instance per type even if several plating cards in play
                    // list the same type.
                    IEnumerable<DamageType> damageTypes = (from p in platingControllers
                                                     from t in p.DamageTypes
                                                     select t).Distinct();

                    List<DealDamageAction> damageActions = new List<DealDamageAction>();
                    foreach (var damageType in damageTypes)
                    {
                        // The target is left null. DealMultipleInstancesOfDamage below picks
                        // targets using the non-hero filter.
                        damageActions.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, base.CharacterCard), null, 1, damageType));
                    }

                    IEnumerator deliverCoroutine = DealMultipleInstancesOfDamage(damageActions, (Card c) => !c.IsHero);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(deliverCoroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(deliverCoroutine);
                        yield return null;
                    }
                }
                else
                {
                    IEnumerator messageCoroutine = SendMessage(
                        "There are no plating cards in play, so " + this.CharacterCard.Title + " will not deal any damage." );

                    if (this.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(messageCoroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(messageCoroutine);
                        yield return null;
                    }

                }
            }
        }

        /// <summary>
        /// Vetoes damage from this card whose type is no longer covered by any plating in play.
        /// This re-checks at resolution time, so an instance built before a plating left play is
        /// stopped. Every other action is allowed.
        /// </summary>
        public override bool AskIfActionCanBePerformed(GameAction gameAction)
        {
            // Only DealDamageAction instances whose CardSource is this card are examined.
            if (gameAction.CardSource != null && gameAction.CardSource.Card == base.Card && gameAction is DealDamageAction)
            {
                var dealDamage = gameAction as DealDamageAction;
                var damageType = dealDamage.DamageType;

                var platingControllers = GetPlatingCardControllers();

                if (platingControllers != null)
                {
                    // No plating in play that lists this damage type means the instance cannot be
                    // performed.
                    if (platingControllers.Where(p => p.DamageTypes.Contains(damageType)).Count() == 0)
                    {
                        return false;
                    }
                }
                else
                {
                    // With no plating in play at all, any damage from this card is refused.
                    return false;
                }
            }

            return true;
        }
    }
}

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
	public class DisruptiveFlechettesCardController : CardController
    {
        public DisruptiveFlechettesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        /// <summary>
        /// Destroys ongoing cards through a selection that takes 2 as its count, then deals 2
        /// projectile damage from the character card to targets matching the non-hero filter.
        /// </summary>
        public override IEnumerator Play()
        {
            // Both coroutines are created up front but run one after the other, destruction first.
            IEnumerator findCoroutine = SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria(c => c.IsOngoing, "ongoing", true), 2, false, 0);
            IEnumerator damageCoroutine = DealDamage(CharacterCard, (Card c) => !c.IsHero, 2, DamageType.Projectile);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(findCoroutine);
                yield return GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                // Outside Unity both are drained in order before the single null yield.
                GameController.ExhaustCoroutine(findCoroutine);
                GameController.ExhaustCoroutine(damageCoroutine);
                yield return null;
            }
        }
    }
}

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
    /// <summary>
    /// At the start of its owner's turn, lets the decision maker draw a card or play a card. The
    /// destroy-on-5-damage rule comes from the base class.
    /// </summary>
    public class ElectroDeploymentUnitCardController : ComponentCardController
    {
        public ElectroDeploymentUnitCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The turn check compares against this card's own TurnTaker, so other players' turns
            // do not fire it.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DrawOrPlayResponse, new TriggerType[] { TriggerType.DrawCard, TriggerType.PlayCard });
            // The base call must stay, because it adds the self-destruct trigger.
            base.AddTriggers();
        }

        private IEnumerator DrawOrPlayResponse(PhaseChangeAction a)
        {
            IEnumerator coroutine = DrawACardOrPlayACard(DecisionMaker, false);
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

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
	/// <summary>
	/// Base for component cards. A component is destroyed once the character card has taken 5 or
	/// more total damage this turn, counting only damage after the component was played. Subclasses
	/// add their own triggers and then call base.AddTriggers.
	/// </summary>
	public abstract class ComponentCardController : CardController
    {
        public ComponentCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The damage-taken readout is shown only while this card is in play and has game text,
            // both through the argument and through the Condition set on the result.
            SpecialStringMaker.ShowDamageTaken(this.CharacterCard, null, null, true, () => this.Card.IsInPlayAndHasGameText, null, this.Card, false, true, false).Condition = () => this.Card.IsInPlayAndHasGameText;
        }

        public override void AddTriggers()
        {
            // Checked after every damage action aimed at the character card, so the threshold is
            // tested as soon as a hit could cross it.
            AddTrigger((DealDamageAction dd) => dd.Target == this.CharacterCard && ShouldBeDestroyedNow(), DestroyIfFiveResponse, TriggerType.DestroyCard, TriggerTiming.After, ActionDescription.Unspecified, false, true);
        }

        /// <summary>
        /// Returns true only when the threshold is reached and no card controller makes this card
        /// indestructible. While something protects it, the component survives even past 5 damage.
        /// </summary>
        public override bool ShouldBeDestroyedNow()
        {
            return HasBeenDealtFiveOrMoreDamageThisTurn() && base.DoesAnyCardControllerMakeAnotherCardIndestructible(this.Card) == null;
        }

        private IEnumerator DestroyIfFiveResponse(DealDamageAction dealDamage)
        {
            // The destruction message names the character and the component being destroyed.
            IEnumerator destroy = DestroyCard(Card, false, null, this.CharacterCard.Title + " has been dealt 5 or more damage this turn. Destroying " + Card.Title + ".");
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroy);
            }
            else
            {
                GameController.ExhaustCoroutine(destroy);
                yield return null;
            }

        }

        private bool HasBeenDealtFiveOrMoreDamageThisTurn()
        {
            // Inclusive threshold: hits of 3 and then 2 make 5, so the second hit triggers
            // destruction, while 4 total does not.
            return this.AmountOfDamageThatHasBeenDealtToOmnitronThisTurnSinceCardCameOut() >= 5;
        }

        /// <summary>
        /// Sums the Amount of journal damage entries this turn since this card was played whose
        /// target is the character card. Damage taken earlier in the turn, before the component
        /// came out, is left out, and damage to other cards is ignored.
        /// </summary>
        private int AmountOfDamageThatHasBeenDealtToOmnitronThisTurnSinceCardCameOut()
        {
            return (from e in GameController.Game.Journal.DealDamageEntriesThisTurnSinceCardWasPlayed(this.Card)
                    where e.TargetCard == this.CharacterCard
                    select e.Amount).Sum();
        }

    }
}

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
    public class FocusedPlasmaCannonCardController : ComponentCardController
    {
        public FocusedPlasmaCannonCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the start of the owner's turn, a selected target takes 2 fire damage from the
            // character card.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, p => SelectTargetAndDealDamage(this.CharacterCard, 2, DamageType.Fire, true, true), TriggerType.DealDamage);

            base.AddTriggers();
        }
    }
}

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
    public class GaussianCoilBlasterCardController : ComponentCardController
    {
        public GaussianCoilBlasterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the start of the owner's turn, deals 1 lightning damage from the character card
            // to selected targets, with 3 passed as the target count.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, p => SelectTargetsAndDealDamage(CharacterCard, 1, DamageType.Lightning, 3, false, 0), TriggerType.DealDamage);

            base.AddTriggers();
        }
    }
}

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
    public class InnervationRayCardController : ComponentCardController
    {
        public InnervationRayCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the start of the owner's turn, hero cards chosen through the selection gain 1 HP
            // each, with 3 as the count. requiredDecisions: 0 means no choice is forced.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, p => SelectAndGainHP(DecisionMaker, 1, false, c => c.IsHero, 3, requiredDecisions: 0), TriggerType.GainHP);

            base.AddTriggers();
        }
    }
}

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
	public class ReactivePlatingSubroutineCardController : CheckPlatingCardController
    {
        public ReactivePlatingSubroutineCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            ShowDamageTypeReductionSpecialString();
        }

        /// <summary>
        /// After the character card is actually dealt damage of a type covered by plating in play,
        /// this card deals 2 damage of that same type to a selected target. For example, 3 fire
        /// damage taken while ElementalExochassis is in play leads to 2 fire damage dealt back.
        /// </summary>
        public override void AddTriggers()
        {
            Func<DealDamageAction, bool> criteria = delegate (DealDamageAction dd)
            {
                // The trigger is skipped when the character card is about to be destroyed, or when
                // the hit dealt no damage, for example because it was reduced to zero.
                if (!this.WillBeDestroyed(this.CharacterCard) && dd.Target == this.CharacterCard && dd.DidDealDamage)
                {
                    var reducingTypes = GetDamageTypesCurrentlyReducedByAPlatingCard();
                    // A null result means no plating is in play, so the criteria return false.
                    if (reducingTypes != null)
                    {
                        return reducingTypes.Contains(dd.DamageType);
                    }
                }

                return false;
            };
            AddTrigger<DealDamageAction>(criteria, DealDamageBackResponse, TriggerType.DealDamage, TriggerTiming.After, ActionDescription.Unspecified, false, true);
        }
        private IEnumerator DealDamageBackResponse(DealDamageAction dd)
        {
            // The damage type comes from the triggering hit, so the reply matches what was taken.
            IEnumerator coroutine = SelectTargetAndDealDamage(CharacterCard, 2, dd.DamageType);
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

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
	public class ResetCardController : CardController
    {
        public ResetCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        /// <summary>
        /// Runs three steps in order: the trash is shuffled back into the deck, then a card is
        /// drawn, then a card may be played from hand. Drawing after the shuffle means the draw can
        /// take one of the returned cards.
        /// </summary>
        public override IEnumerator Play()
        {
            IEnumerator shuffleCoroutine = ShuffleTrashIntoDeck(this.TurnTaker);
            IEnumerator drawCoroutine = DrawCard(this.HeroTurnTaker, true, null, true);
            IEnumerator playCoroutine = SelectAndPlayCardFromHand(this.DecisionMaker, true, null, null, false, false, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(shuffleCoroutine);
                yield return GameController.StartCoroutine(drawCoroutine);
                yield return GameController.StartCoroutine(playCoroutine);
            }
            else
            {
                // All three are drained in sequence before the single null yield.
                GameController.ExhaustCoroutine(shuffleCoroutine);
                GameController.ExhaustCoroutine(drawCoroutine);
                GameController.ExhaustCoroutine(playCoroutine);
                yield return null;
            }
        }
    }
}

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
	public class RocketPunchCardController : CardController
    {
        public RocketPunchCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        /// <summary>
        /// Two separate selections: first 2 projectile damage to one target, then 1 projectile
        /// damage through a second selection, which is passed an extra true flag.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            IEnumerator damage1Coroutine = SelectTargetAndDealDamage(CharacterCard, 2, DamageType.Projectile);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damage1Coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(damage1Coroutine);
                yield return null;
            }

            IEnumerator damage2Coroutine = SelectTargetAndDealDamage(CharacterCard, 1, DamageType.Projectile, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damage2Coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(damage2Coroutine);
                yield return null;
            }
        }
    }
}

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
	public class SelfSabotageCardController : CardController
    {
        public SelfSabotageCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Shows how many component cards are in play, which caps what this card can turn into
            // damage.
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsComponent, "component"));
        }

        /// <summary>
        /// Destroys selected component cards, then deals 2 energy damage per component actually
        /// destroyed to one selected target. For example, destroying 2 components gives 4 damage.
        /// </summary>
        public override IEnumerator Play()
        {
            var storedResults = new List<DestroyCardAction>();
            // The count argument is null, and each destruction is recorded in storedResults for
            // the tally below.
            IEnumerator destroyCoroutine = SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria(c => c.IsComponent, "component", true), null, false, 0, null, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyCoroutine);
                yield return null;
            }

            // Counts only results with a card that was really destroyed, so selections that were
            // blocked or made on empty slots add nothing. With none destroyed the amount is 0.
            int damageAmount = storedResults.Where(d => d.CardToDestroy != null && d.WasCardDestroyed).Count() * 2;
            IEnumerator damageCoroutine = SelectTargetAndDealDamage(CharacterCard, damageAmount, DamageType.Energy);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(damageCoroutine);
                yield return null;
            }
        }
    }
}

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
	/// <summary>
	/// Shared lookups over plating cards in play, used by cards whose damage or triggers depend on
	/// which damage types plating currently covers.
	/// </summary>
	public class CheckPlatingCardController : CardController
    {
        public CheckPlatingCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Returns null, not an empty sequence, when no plating is in play, so every caller must
        /// check for null. The result is a lazy query, so each enumeration looks up and casts the
        /// controllers again.
        /// </summary>
        protected IEnumerable<PlatingCardController> GetPlatingCardControllers()
        {
            var platings = FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsPlating);

            if (platings.Count() > 0)
            {
                // Each found card's controller is cast to PlatingCardController. The IsPlating
                // filter is what keeps this cast in line with those controllers.
                return from c in platings
                       select (PlatingCardController)FindCardController(c);
            }

            return null;
        }

        /// <summary>
        /// The union of damage types across plating in play, with duplicates removed, or null when
        /// there is no plating.
        /// </summary>
        protected IEnumerable<DamageType> GetDamageTypesCurrentlyReducedByAPlatingCard()
        {
            if (GetPlatingCardControllers() != null)
            {
                return (from p in GetPlatingCardControllers()
                        from t in p.DamageTypes
                        select t).Distinct();
            }
            return null;
        }

        /// <summary>
        /// Status text that lists the covered damage types as a comma list, or says the turn taker
        /// has none when no plating is in play.
        /// </summary>
        protected void ShowDamageTypeReductionSpecialString()
        {
            this.SpecialStringMaker.ShowIfElseSpecialString(
                () => GetDamageTypesCurrentlyReducedByAPlatingCard() != null,
                () => "Damage types currently reduced by a plating card: " + GenericEnumerationExtensions.ToCommaList(GetDamageTypesCurrentlyReducedByAPlatingCard(), true, false, null, null) + ".",
                () => this.TurnTaker.Name + " has no damage types currently reduced by a plating card.");
        }
    }
}

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
	public class SingularityCardController : CardController
    {
        public SingularityCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Shows how many equipment cards are in play.
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => IsEquipment(c), "equipment"));
        }

        /// <summary>
        /// Destroys selected equipment cards, then deals lightning damage equal to the number
        /// actually destroyed to the targets matching the non-hero filter. For example, destroying
        /// 3 equipment cards gives 3 lightning damage to each such target.
        /// </summary>
        public override IEnumerator Play()
        {
            var storedResults = new List<DestroyCardAction>();
            IEnumerator destroyCoroutine = SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria(c => IsEquipment(c), "equipment", true), null, false, 0, null, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyCoroutine);
                yield return null;
            }

            // The count is stored as a nullable int so it fits the dynamic amount delegate that
            // DealDamage takes below.
            int? destroyedCount = storedResults.Where(d => d.CardToDestroy != null && d.WasCardDestroyed).Count();

            // The amount lambda returns the same captured count for every target, so each target
            // takes the same damage.
            IEnumerator damageCoroutine = DealDamage(CharacterCard, (Card c) => !c.IsHero, (Card c) => destroyedCount, DamageType.Lightning);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(damageCoroutine);
                yield return null;
            }

        }
    }
}
