/*
 * Card controllers for a deck built around two character cards, Citizen Hammer and Citizen Anvil,
 * which are looked up by identifier. CitizenTeamCardController resolves those two cards for every
 * derived card, and CitizenTeamPositionCardController adds a Play step that clears out older
 * position cards. The other cards are one-shots or ongoing effects: they deal damage through
 * Hammer or Anvil, restore HP, destroy cards or add status effects. Every engine call returns an
 * IEnumerator. It is either started as a Unity coroutine or exhausted synchronously, depending on
 * UseUnityCoroutines, and each step is finished before the next one begins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.CitizensHammerAndAnvilTeam
{
    /// <summary>
    /// Shared base class that gives every card in this deck access to the two team character cards.
    /// </summary>
    public class CitizenTeamCardController : CardController
    {
        public CitizenTeamCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// This is a LINQ query behind an expression-bodied property, so it is re-evaluated on
        /// every access and reflects the current IsActive state of each character card.
        /// </summary>
        protected IEnumerable<Card> ActiveCitizenCharacterCards => from c in CharacterCards where c.IsActive select c;

        /// <summary>
        /// Returns the card currently standing in for Hammer, or Hammer itself.
        /// </summary>
        protected Card CitizenHammer
        {
            get
            {
                // The identifier lookup happens only once per controller, and its result is cached
                // in _hammer.
                if (_hammer == null)
                {
                    _hammer = FindCard("CitizenHammerTeamCharacter");
                }
                // The replacement check is not cached, so a replacement that appears after the
                // first lookup is still seen. A null result means there is no replacement, and the
                // cached card is returned.
                Card showCard = GameController.DoesCardGetReplaced(_hammer, GetCardSource(null));
                if (showCard != null)
                {
                    return showCard;
                }
                return _hammer;
            }
        }

        /// <summary>
        /// Mirrors CitizenHammer for the Anvil character card, using its own cache field and the
        /// same per-access replacement check.
        /// </summary>
        protected Card CitizenAnvil
        {
            get
            {
                if (_anvil == null)
                {
                    _anvil = FindCard("CitizenAnvilTeamCharacter");
                }
                Card showCard = GameController.DoesCardGetReplaced(_anvil, GetCardSource(null));
                if (showCard != null)
                {
                    return showCard;
                }
                return _anvil;
            }
        }
        /// <summary>
        /// Holds the raw looked-up card only and never the replacement, so the replacement check
        /// can be redone each time.
        /// </summary>
        private Card _hammer;
        private Card _anvil;
    }

    /// <summary>
    /// Ongoing card that protects Anvil and has Anvil strike a hero each turn.
    /// </summary>
    public class HammerAndShieldCardController : CitizenTeamCardController
    {
        public HammerAndShieldCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The special string shows the single hero target with the highest HP, which is the
            // target the end-of-turn trigger below will pick.
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            // CitizenAnvil is read inside the lambda, so a replacement card is resolved when
            // damage happens rather than when the trigger is added.
            base.AddReduceDamageTrigger((Card c) => c == CitizenAnvil, 1);
            // At the end of this turn taker's turn, Anvil deals 2 melee damage to the hero target
            // with the highest HP.
            base.AddDealDamageAtEndOfTurnTrigger(TurnTaker, this.CitizenAnvil, (Card c) => c.IsHero, TargetType.HighestHP, 2, DamageType.Melee, false, false, 1);
        }
    }

    /// <summary>
    /// Base class for position cards. Playing a position leaves at most this card among the
    /// positions.
    /// </summary>
    public class CitizenTeamPositionCardController : CitizenTeamCardController
    {
        public CitizenTeamPositionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The count covers every position card in play, including this one if it is already in
            // play. With a single position in play, nothing is destroyed.
            if (FindCardsWhere((Card c) => c.IsPosition && c.IsInPlay, false).Count() > 1)
            {
                // The criteria exclude this card, so only the previously played positions are
                // destroyed.
                IEnumerator destroyPosition = this.DestroyCards(base.DecisionMaker, new LinqCardCriteria((Card c) => c.IsPosition && !(c == base.Card), "position"), false, null, null, null);
                // Under Unity the coroutine is yielded to the engine. Otherwise ExhaustCoroutine
                // runs it to completion, and null is yielded so that the caller still sees one
                // step. Every later block of this shape works the same way.
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(destroyPosition);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(destroyPosition);
                    yield return null;
                }
            }
            yield break;
        }
    }

    public class CoverFireCardController : CitizenTeamPositionCardController
    {
        /// <summary>
        /// Card property key that limits the retaliation to once per turn.
        /// </summary>
        private const string HasBeenDealtDamage = "HasBeenDealtDamage";

        public CoverFireCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Hammer takes 1 less damage while this position is in play.
            base.AddReduceDamageTrigger((Card c) => c == CitizenHammer, 1);
            // The trigger runs after damage to Anvil, only when damage was actually dealt, and
            // only if the once-per-turn flag is not yet set.
            base.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Target == CitizenAnvil && dd.DidDealDamage && !base.HasBeenSetToTrueThisTurn(HasBeenDealtDamage, null), CoverFireDamageReturnResponse, TriggerType.DealDamage, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);

        }
        public IEnumerator CoverFireDamageReturnResponse(DealDamageAction dd)
        {
            // The flag is set before retaliating, so damage caused during the response cannot
            // start the response again in the same turn. It is set only for real actions.
            SetCardPropertyToTrueIfRealAction(HasBeenDealtDamage, null);
            // Hammer deals 2 fire damage only to the card that damaged Anvil. If the damage source
            // was not a card, no card matches and no damage is dealt.
            IEnumerator coverFireResponse = DealDamage(CitizenHammer, (Card c) => c.IsTarget && c == dd.DamageSource.Card, 2, DamageType.Fire, false, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coverFireResponse);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coverFireResponse);
                yield return null;
            }
            yield break;
        }
    }

    public class WildfireCardController : CitizenTeamPositionCardController
    {
        public WildfireCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the end of its owner's turn, Hammer deals 1 fire damage to every non-villain
            // target.
            base.AddDealDamageAtEndOfTurnTrigger(TurnTaker, CitizenHammer, (Card c) => !c.IsVillain, TargetType.All, 1, DamageType.Fire, false, false, 1);
            // A separate end-of-turn trigger on the same turn restores HP to both character cards.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, WildfireCitizensHealResponse, TriggerType.GainHP);
        }

        public IEnumerator WildfireCitizensHealResponse(PhaseChangeAction p)
        {
            // Hammer and Anvil each gain 1 HP.
            IEnumerator gainHP = base.GainHP(DecisionMaker, (Card c) => c == CitizenHammer || c == CitizenAnvil, 1, null, false, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(gainHP);
            }
            else
            {
                base.GameController.ExhaustCoroutine(gainHP);
                yield return null;
            }
            yield break;
        }
    }

    public class BastionCardController : CitizenTeamPositionCardController
    {
        public BastionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Runs the base position handling first, so any older position is destroyed before the
        /// Anvil check.
        /// </summary>
        public override IEnumerator Play()
        {
            IEnumerator basePlay = base.Play();
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(basePlay);
            }
            else
            {
                base.GameController.ExhaustCoroutine(basePlay);
                yield return null;
            }

            // If Anvil is already incapacitated when Bastion enters, it is restored at once rather
            // than waiting for the flip trigger.
            if (CitizenAnvil != null && CitizenAnvil.IsIncapacitated)
            {
                basePlay = BastionAnvilIncapResponse();
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(basePlay);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(basePlay);
                    yield return null;
                }
            }
            else
            {
                yield return null;
            }
            yield break;
        }

        public override void AddTriggers()
        {
            // Reduce damage by 2 to villain character cards other than Citizen Anvil...
            AddReduceDamageTrigger((Card c) => c.IsVillainCharacterCard && c != CitizenAnvil, 2);
            // When Citizen Anvil is flipped...
            AddTrigger((FlipCardAction fc) => fc.CardToFlip.Card == CitizenAnvil && CitizenAnvil != null && fc.CardToFlip.Card.IsFlipped, (FlipCardAction fc) => BastionAnvilIncapResponse(), new TriggerType[]
            {
                TriggerType.FlipCard,
                TriggerType.GainHP
            }, TriggerTiming.After, null, false, true, null, false, null, null);
        }

        /// <summary>
        /// Restores Anvil and then removes Bastion. The same sequence runs from Play and from the
        /// flip trigger.
        /// </summary>
        public IEnumerator BastionAnvilIncapResponse()
        {
            IEnumerator incapSay = base.SendMessage(CitizenAnvil.Title + " re-enters play.", Priority.Medium, null, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(incapSay);
            }
            else
            {
                base.GameController.ExhaustCoroutine(incapSay);
                yield return null;
            }

            // ...Citizen Anvil is set to 5 HP and flipped back...
            incapSay = base.SetHP(CitizenAnvil, 5);
            // The HP is set while Anvil is still flipped, so it comes back at 5 HP rather than at
            // whatever HP it had when incapacitated.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(incapSay);
            }
            else
            {
                base.GameController.ExhaustCoroutine(incapSay);
                yield return null;
            }

            // Flips Anvil back to its active side.
            incapSay = FlipCard(CitizenAnvil);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(incapSay);
            }
            else
            {
                base.GameController.ExhaustCoroutine(incapSay);
                yield return null;
            }

            // ...and destroy this
            incapSay = DestroyCard(Card);
            // Destroying Bastion last means it can restore Anvil only once, and its damage
            // reduction ends with it.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(incapSay);
            }
            else
            {
                base.GameController.ExhaustCoroutine(incapSay);
                yield return null;
            }
            yield break;
        }
    }

    public class BurnTheDivideCardController : CitizenTeamCardController
    {
        public BurnTheDivideCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override IEnumerator Play()
        {
            // Collects the destroy actions, so damage can be matched to the owner of each
            // destroyed card.
            List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
            // Selects equipment cards to destroy, with 2 passed as the count.
            IEnumerator coroutine = SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => IsEquipment(c), "equipment"), new int?(2), false, null, null, storedResults, null);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Each recorded destroy causes a separate hit. For example, two equipment cards from
            // the same hero mean that hero's character card takes 2 fire damage twice, and one
            // card each from two heroes means both take 2 once.
            if (storedResults.Count() > 0)
            {
                foreach (DestroyCardAction destroy in storedResults)
                {
                    // Targets only in-play hero character cards whose owner matches the owner of
                    // the destroyed card.
                    coroutine = DealDamage(CitizenHammer, c => c.IsHeroCharacterCard && c.IsInPlay && c.Owner == destroy.CardToDestroy.Card.Owner, 2, DamageType.Fire, false, false);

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

            yield break;
        }
    }

    public class CitizensImperativeCardController : CitizenTeamCardController
    {
        public CitizensImperativeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override IEnumerator Play()
        {
            // Both character cards must be neither incapacitated nor out of the game for the
            // healing branch to run. Otherwise the damage branch runs instead.
            if (!CitizenHammer.IsIncapacitatedOrOutOfGame && !CitizenAnvil.IsIncapacitatedOrOutOfGame)
            {
                // Hammer and Anvil each gain 2 HP.
                IEnumerator coroutine = GainHP(DecisionMaker, (c => c == CitizenHammer || c == CitizenAnvil), 2);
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
                // The first character card is used if it is active. Otherwise the last one is
                // used, which with two character cards is the other of the pair.
                Card activeCharacter = (CharacterCards.FirstOrDefault().IsActive ? CharacterCards.FirstOrDefault() : CharacterCards.LastOrDefault());
                // The chosen card deals 3 melee damage to the hero target with the lowest HP.
                IEnumerator coroutine = DealDamageToLowestHP(activeCharacter, 1, (Card c) => c.IsHero, 3, DamageType.Melee, false, false);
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

            yield break;
        }
    }

    public class CleansingFlamesCardController : CitizenTeamCardController
    {
        public CleansingFlamesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override IEnumerator Play()
        {
            // Hammer deals 1 fire damage to every non-villain target, then villain cards are
            // healed.
            IEnumerator damage = DealDamage(CitizenHammer, c => !c.IsVillain, 1, DamageType.Fire, false, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damage);
            }
            else
            {
                GameController.ExhaustCoroutine(damage);
                yield return null;
            }

            Func<Card, bool> criteria = delegate (Card c)
            {
                return c.IsVillain;
            };

            // Every card matching the villain criteria gains 1 HP.
            IEnumerator heal = GainHP(DecisionMaker, criteria, 1, null, false, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(heal);
            }
            else
            {
                GameController.ExhaustCoroutine(heal);
                yield return null;
            }

            yield break;
        }
    }

    public class LivingFirebombCardController : CitizenTeamCardController
    {
        public LivingFirebombCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override IEnumerator Play()
        {
            List<Card> storedResults = new List<Card>();
            // Finds the single environment target with the lowest HP. If there is none,
            // storedResults stays empty.
            IEnumerator coroutine = FindTargetWithLowestHitPoints(1, (Card c) => c.IsEnvironment, storedResults, null, false, null);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            Card lowestEnvironmentTarget = storedResults.FirstOrDefault<Card>();
            // With no environment target, the destruction is skipped, but the damage below still
            // happens.
            if (lowestEnvironmentTarget != null)
            {
                coroutine = DestroyCard(lowestEnvironmentTarget, false, null, null, null, null, null, null);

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

            // The damage comes after the destruction, so the destroyed environment target is not
            // hit. Hammer deals 2 fire damage to every non-villain target.
            coroutine = DealDamage(CitizenHammer, c => !c.IsVillain, 2, DamageType.Fire, false, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield break;
        }
    }

    public class PyroHammerCardController : CitizenTeamCardController
    {
        public PyroHammerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override IEnumerator Play()
        {
            // Anvil first deals 2 melee damage to the hero target with the highest HP. Then Hammer
            // deals 1 fire damage to every non-villain target.
            IEnumerator damage = DealDamageToHighestHP(CitizenAnvil, 1, (Card c) => c.IsHero, 2, DamageType.Melee, false, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damage);
            }
            else
            {
                GameController.ExhaustCoroutine(damage);
                yield return null;
            }

            damage = DealDamage(CitizenHammer, c => !c.IsVillain, 1, DamageType.Fire, false, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damage);
            }
            else
            {
                GameController.ExhaustCoroutine(damage);
                yield return null;
            }
        }
    }

    public class ScorchingSnapCardController : CitizenTeamCardController
    {
        public ScorchingSnapCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override IEnumerator Play()
        {
            // Hammer deals 2 fire damage to the single hero target with the highest HP.
            // PreventNextDamageResponse is passed as the callback that runs with that damage
            // action.
            IEnumerator damage = DealDamageToHighestHP(CitizenHammer, 1, (Card c) => c.IsHero, 2, DamageType.Fire, false, false, null, 1, new Func<DealDamageAction, IEnumerator>(this.PreventNextDamageResponse));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damage);
            }
            else
            {
                GameController.ExhaustCoroutine(damage);
                yield return null;
            }
        }

        /// <summary>
        /// Builds a status effect that stops the damaged target from dealing damage.
        /// </summary>
        private IEnumerator PreventNextDamageResponse(DealDamageAction dd)
        {
            CannotDealDamageStatusEffect effect = new CannotDealDamageStatusEffect();
            // The effect applies to damage whose source is the card that was just hit.
            effect.SourceCriteria.IsSpecificCard = dd.Target;
            // The effect is used up after one use, so it blocks a single instance of damage.
            effect.NumberOfUses = new int?(1);
            // The effect also ends if the target leaves play before it is used.
            effect.UntilCardLeavesPlay(dd.Target);
            IEnumerator routine = AddStatusEffect(effect, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
            yield break;
        }
    }
}
