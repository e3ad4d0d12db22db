/*
 * Card controllers for one hero deck: ammo cards that attach damage triggers to the gun they sit
 * next to, gun cards whose powers deal projectile damage, and equipment and one-shot cards that
 * search, reveal, destroy or limit power use. Each action method builds one engine coroutine and
 * runs it one of two ways, chosen by UseUnityCoroutines: it is yielded through
 * GameController.StartCoroutine, or it is passed to ExhaustCoroutine and followed by a single
 * yield. Ammo controllers override BeforeDamageResponse and AfterPowerResponse from
 * AmmoCardController. Pride can chain into the power of an in-play Prejudice, and Shock Rounds
 * keeps a flag so its extra damage fires once per power use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Expatriette
{
    // -- AMMO (MAIN) --
    public class HollowPointsCardController : AmmoCardController
    {
        public HollowPointsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Runs before the gun's damage. It drops the inherited _usePowerTrigger, then registers a
        /// +2 increase through AddToTemporaryTriggerList rather than in AddTriggers.
        /// </summary>
        protected override IEnumerator BeforeDamageResponse(UsePowerAction power)
        {
            //Remove the ammo effect regardless of whether it's mandatory
            RemoveTrigger(_usePowerTrigger, false);

            // The predicate compares dd.CardSource.Card with the card this ammo is next to, so
            // only damage whose card source is that host gun is boosted. For example, a gun power
            // dealing 2 projectile becomes 4.
            AddToTemporaryTriggerList(
                AddIncreaseDamageTrigger((DealDamageAction dd) => dd.CardSource.Card == this.GetCardThisCardIsNextTo(), 2, null, null)
                );

            yield return null;
        }
    }
    public class IncendiaryRoundsCardController : AmmoCardController
    {
        public IncendiaryRoundsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Registers two temporary triggers with the same host-gun predicate, one changing the
        /// damage type and one adding 1. A 2-projectile shot from the host gun becomes 3 fire
        /// damage.
        /// </summary>
        protected override IEnumerator BeforeDamageResponse(UsePowerAction power)
        {
            //Remove the ammo effect regardless of whether it's mandatory
            RemoveTrigger(_usePowerTrigger, false);

            AddToTemporaryTriggerList(
                AddChangeDamageTypeTrigger((DealDamageAction dd) => dd.CardSource.Card == this.GetCardThisCardIsNextTo(), DamageType.Fire)
                );

            AddToTemporaryTriggerList(
                AddIncreaseDamageTrigger((DealDamageAction dd) => dd.CardSource.Card == this.GetCardThisCardIsNextTo(), 1, null, null)
                );

            yield return null;
        }
    }
    public class LiquidNitrogenRoundsCardController : AmmoCardController
    {
        public LiquidNitrogenRoundsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        protected override IEnumerator BeforeDamageResponse(UsePowerAction power)
        {
            //Remove the ammo effect regardless of whether it's mandatory
            RemoveTrigger(_usePowerTrigger, false);

            // Changes the damage type to cold for damage from the host gun, using the same
            // predicate as the other ammo cards.
            AddToTemporaryTriggerList(
                AddChangeDamageTypeTrigger((DealDamageAction dd) => dd.CardSource.Card == this.GetCardThisCardIsNextTo(), DamageType.Cold)
                );

            // Timing is Before, so the status-effect response is attached to the damage action
            // before it resolves. Passing true makes that response depend on whether the damage
            // actually landed.
            AddToTemporaryTriggerList(
                AddTrigger((DealDamageAction dd) => dd.CardSource.Card == this.GetCardThisCardIsNextTo(),
                (DealDamageAction dd) => AddStatusEffectResponseToDamage(dd, ReduceDamageDealtByThatTargetBy1UntilTheStartOfYourNextTurnResponse, true), TriggerType.AddStatusEffectToDamage, TriggerTiming.Before)
                );

            yield return null;
        }

        /// <summary>
        /// Attaches statusEffectResponse to dd, either directly or wrapped in a lambda. The wrapper
        /// checks dd2.DidDealDamage only when the response runs, after the damage has resolved, so
        /// a hit that was prevented gets DoNothing instead of the status effect.
        /// </summary>
        protected IEnumerator AddStatusEffectResponseToDamage(DealDamageAction dd, Func<DealDamageAction, IEnumerator> statusEffectResponse, bool requireDamageToBeDealt = false)
        {
            if (requireDamageToBeDealt)
            {
                Func<DealDamageAction, IEnumerator> wrappedStatusEffectResponse = (DealDamageAction dd2) =>
                {
                    if (dd2.DidDealDamage)
                    {
                        return statusEffectResponse(dd2);
                    }
                    else
                    {
                        return DoNothing();
                    }
                };
                dd.AddStatusEffectResponse(wrappedStatusEffectResponse);
            }
            else
            {
                dd.AddStatusEffectResponse(statusEffectResponse);
            }
            // All the work is done above; the single yield only lets this method serve as a
            // trigger response coroutine.
            yield return null;
        }
    }

    // -- GUN --
    public class PrejudiceCardController : GunCardController
    {
        /// <summary>
        /// The base constructor receives 2 here, while SubmachineGun and TacticalShotgun pass 1.
        /// </summary>
        public PrejudiceCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController, 2)
        {
        }

        /// <summary>
        /// The player picks one target, and the character card deals it 2 projectile damage. The
        /// power index is ignored.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            //Deal 2 Projectiles
            IEnumerator damageCoroutine = SelectTargetAndDealDamage(this.CharacterCard, 2, DamageType.Projectile);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(damageCoroutine);
                yield return null;
            }
            yield break;
        }
    }
    public class PrideCardController : GunCardController
    {
        public PrideCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController, 2)
        {
            // Pride's UI display checks for a card identified "Prejudice", the same identifier the
            // power searches for below.
            SpecialStringMaker.ShowIfSpecificCardIsInPlay("Prejudice");
        }

        public override IEnumerator UsePower(int index = 0)
        {
            //Deal 2 Projectiles
            IEnumerator damageCoroutine = SelectTargetAndDealDamage(this.CharacterCard, 2, DamageType.Projectile);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(damageCoroutine);
                yield return null;
            }

            //If there is a "Prejudice" card in play, ask if the player wants to use its "Gun" power.
            Card prejudiceCard = this.GameController.FindCardsWhere(c => c.IsInPlayAndHasGameText && c.Identifier == "Prejudice").FirstOrDefault();
            // Only the first card found that is in play with game text is considered. If there is
            // none, the power ends after the 2 damage.
            if (prejudiceCard != null)
            {
                List<YesNoCardDecision> storedResults = new List<YesNoCardDecision>();
                // The yes/no answer from the hero turn taker controller goes into storedResults,
                // and DidPlayerAnswerYes reads it after the decision coroutine has finished.
                IEnumerator decisionCoroutine = this.MakeYesNoCardDecision(this.HeroTurnTakerController, SelectionType.UsePower, prejudiceCard, storedResults: storedResults);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(decisionCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(decisionCoroutine);
                    yield return null;
                }

                if (DidPlayerAnswerYes(storedResults))
                {
                    // On a yes, Prejudice's power runs inside this power use. That gives two
                    // 2-projectile shots, and each one picks its own target.
                    IEnumerator otherPowerCoroutine = this.UsePowerOnOtherCard(prejudiceCard);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(otherPowerCoroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(otherPowerCoroutine);
                        yield return null;
                    }
                }
            }

            yield break;
        }
    }
    public class SubmachineGunCardController : GunCardController
    {
        public SubmachineGunCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController, 1)
        {
        }

        /// <summary>
        /// Targets are chosen by predicate (!c.IsHero), not picked by the player. Every non-hero
        /// target takes 1 projectile from the character card.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            //Deal each non-hero target 1 Projectile damage
            IEnumerator damageCoroutine = DealDamage(this.CharacterCard, (Card c) => !c.IsHero, 1, DamageType.Projectile);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(damageCoroutine);
                yield return null;
            }
            yield break;
        }
    }
    public class TacticalShotgunCardController : GunCardController
    {
        public TacticalShotgunCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController, 1)
        {
        }

        /// <summary>
        /// Same shape as Prejudice's power, but with 4 damage on one chosen target.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            //Deal 1 target 4 Projectile damage
            IEnumerator damageCoroutine = SelectTargetAndDealDamage(this.CharacterCard, 4, DamageType.Projectile);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(damageCoroutine);
                yield return null;
            }
            yield break;
        }
    }

    // -- EQUIPMENT --
    public class FlakJacketCardController : CardController
    {
        public FlakJacketCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// dd.Amount is checked when the prevention trigger evaluates the damage. A hit of 2 passes
        /// through, while a hit of 3 or 5 is prevented and the jacket destroys itself, so only one
        /// such hit is stopped.
        /// </summary>
        public override void AddTriggers()
        {
            //Prevent 3 or more damage dealt to Expatriette, then destroy this card
            this.AddPreventDamageTrigger((DealDamageAction dd) => dd.Target == this.CharacterCard && dd.Amount >= 3,
                                         (DealDamageAction dd) => DestroyCard(this.Card),
                                          new TriggerType[]{TriggerType.DestroyCard});
        }
    }
    public class ReloadCardController : CardController
    {
        public ReloadCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            //Show count of ammo cards in trash
            SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsAmmo, "ammo"));
        }

        /// <summary>
        /// Uses the same IsAmmo criteria as the constructor's trash count, so the displayed count
        /// matches the cards this search can offer. SpeedLoading calls SearchForCards with the same
        /// criteria but different flag values.
        /// </summary>
        public override IEnumerator Play()
        {
            //Search for an ammo card from your trash
            IEnumerator searchCoroutine = this.SearchForCards(this.HeroTurnTakerController, false, true, 1, 1, new LinqCardCriteria((Card c) => c.IsAmmo, "ammo"), true, true, false, false, null, false, null);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(searchCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(searchCoroutine);
                yield return null;
            }
            yield break;
        }
    }
    public class ArsenalAccessCardController : CardController
    {
        public ArsenalAccessCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            //Show count of remaining Equipment cards in deck
            SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Deck, new LinqCardCriteria((Card c) => IsEquipment(c), "equipment"));
        }

        /// <summary>
        /// Reveals 2 cards from the deck and lets one card matching IsEquipment be selected and
        /// moved. The remaining cards are returned. IsEquipment is also the predicate behind the
        /// constructor's deck count.
        /// </summary>
        public override IEnumerator Play()
        {
            //Reveal the top 2 cards of your deck. Select a revealed Equipment and return the rest.
            IEnumerator revealCoroutine = this.RevealCards_SelectSome_MoveThem_ReturnTheRest(this.HeroTurnTakerController, this.TurnTaker.Deck, (Card c) => IsEquipment(c), 2, 1, true, true, true, "equipment cards");
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(revealCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(revealCoroutine);
                yield return null;
            }
            yield break;
        }
    }
    public class QuickDrawCardController : CardController
    {
        public QuickDrawCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            //Show where the "Pride" and "Prejudice" cards are
            SpecialStringMaker.ShowLocationOfCards(new LinqCardCriteria((Card c) => c.Identifier == "Pride" || c.Identifier == "Prejudice"));
        }

        /// <summary>
        /// Matches on exact Identifier, so it finds only the two named gun cards. The constructor's
        /// location display uses the same two identifiers.
        /// </summary>
        public override IEnumerator Play()
        {
            //Search your deck and trash for "Pride" or "Prejudice"
            IEnumerator searchCoroutine = this.SearchForCards(this.HeroTurnTakerController, true, true, 1, 1, new LinqCardCriteria((Card c) => c.Identifier == "Pride" || c.Identifier == "Prejudice", "named \"Pride\" or \"Prejudice\"", false, true), true, false, false, false, null, false, null);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(searchCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(searchCoroutine);
                yield return null;
            }
            yield break;
        }
    }
    public class RPGLauncherCardController : CardController
    {
        public RPGLauncherCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            //Destroy an Environment or Ongoing
            List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
            // SelectAndDestroyCard fills storedResults, and the list is read afterwards. The list
            // is created fresh on each play, so the check below sees only this play's destruction.
            // The criteria accept any ongoing or environment card regardless of owner.
            IEnumerator destroyCoroutine = this.SelectAndDestroyCard(this.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing || c.IsEnvironment, "ongoing or environment"), storedResultsAction: storedResults);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroyCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(destroyCoroutine);
                yield return null;
            }

            //If a card is destroyed, then Deal up to 2 non-hero targets 2 fire damage
            if (this.DidDestroyCard(storedResults))
            {
                // Reached only when DidDestroyCard finds a destruction in storedResults. If the
                // player destroys nothing, the play ends without the fire damage.
                IEnumerator damageCoroutine = this.SelectTargetsAndDealDamage(this.CharacterCard, 2, DamageType.Fire, 2, false, 0);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(damageCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(damageCoroutine);
                    yield return null;
                }
            }

            yield break;
        }
    }

    // -- FLETCHING --
    public class SpeedLoadingCardController : CardController
    {
        public SpeedLoadingCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            //Show count of ammo cards in trash and hand
            SpecialStringMaker.ShowNumberOfCardsAtLocations(() => new Location[] { TurnTaker.Trash, HeroTurnTaker.Hand }, new LinqCardCriteria((Card c) => c.IsAmmo, "ammo"));
        }

        /// <summary>
        /// Adds two independent start-of-turn triggers, both limited to this card's own turn taker.
        /// The first is registered as a MoveCard trigger and the second as a PlayCard trigger.
        /// </summary>
        public override void AddTriggers()
        {
            //At the start of your turn you may search your trash for an Ammo card
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, 
                                       delegate(PhaseChangeAction p)
                                       {
                                           // Runs a search for one card with the IsAmmo criteria.
                                           // It returns the coroutine so the trigger system drives
                                           // it.
                                           return SearchForCards(this.HeroTurnTakerController, false, true, 1, 1, new LinqCardCriteria((Card c) => c.IsAmmo, "ammo"), false, false, true, true, null, false, null);
                                       },
                                       TriggerType.MoveCard);
            //At the start of your turn you may play an Ammo card from your hand
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, 
                                       delegate(PhaseChangeAction p)
                                       {
                                           // Offers ammo cards from hand with the same IsAmmo
                                           // criteria. Whether an ammo card is available depends
                                           // on what is in hand when this trigger resolves.
                                           return SelectAndPlayCardFromHand(this.HeroTurnTakerController, true, null, new LinqCardCriteria((Card c) => c.IsAmmo, "ammo"), false, false, true);
                                       },
                                       TriggerType.PlayCard);
        }
    }
    public class HairtriggerReflexesCardController : CardController
    {
        public HairtriggerReflexesCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The card that entered play is passed straight to DealDamage as the only target, with the
        /// character card as the source. Hero targets entering play are ignored by the !c.IsHero
        /// check.
        /// </summary>
        public override void AddTriggers()
        {
            //Whenever a non-hero target enters play, Expatriette may deal it 1 projectile
            AddTargetEntersPlayTrigger((Card c) => !c.IsHero, (Card c) => DealDamage(this.CharacterCard, c, 1, DamageType.Projectile, false, true), TriggerType.DealDamage, TriggerTiming.After);
        }
    }
    public class ShockRoundsCardController : AmmoCardController
    {
        //Whether the card has been used since the last power use
        private bool _hasBeenUsed = false;

        public ShockRoundsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// base.AddTriggers keeps the inherited ammo triggers. The added after-damage trigger
        /// requires the host gun as card source, damage actually dealt, and _hasBeenUsed still
        /// false.
        /// </summary>
        public override void AddTriggers()
        {
            base.AddTriggers();
            //Whenever damage is dealt by the card this is next to, deal each non-hero target 1 lightning once
            this.AddTrigger((DealDamageAction dd) => IsThisCardNextToCard(dd.CardSource.Card) && dd.DidDealDamage && !_hasBeenUsed, AfterDamageResponse,
                            TriggerType.DealDamage, TriggerTiming.After);
        }

        /// <summary>
        /// Adds no temporary triggers. Unlike the other ammo cards, this card's effect lives in the
        /// trigger registered by AddTriggers.
        /// </summary>
        protected override IEnumerator BeforeDamageResponse(UsePowerAction power)
        {
            yield return null;
        }

        /// <summary>
        /// Sets the flag before dealing its own damage. That closes the !_hasBeenUsed criterion, so
        /// no further host-gun hits fire the burst before the next reset. The flag is set only when
        /// IsRealAction returns true.
        /// </summary>
        protected IEnumerator AfterDamageResponse(DealDamageAction action)
        {
            if (IsRealAction())
            {
                _hasBeenUsed = true;
            }
            // Every non-hero target takes 1 lightning from the character card. If the host gun
            // hits three targets in one power, only the first qualifying hit triggers this.
            IEnumerator damageCoroutine = this.DealDamage(this.CharacterCard, (Card c) => !c.IsHero, 1, DamageType.Lightning);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(damageCoroutine);
                yield return null;
            }
            yield return null;
        }

        /// <summary>
        /// Clears the flag at the end of each power use and then delegates to the base after-power
        /// handling, so the next power can trigger the burst again.
        /// </summary>
        protected override IEnumerator AfterPowerResponse(UsePowerAction power)
        {
            _hasBeenUsed = false;
            IEnumerator theStackGrowsDeeper; theStackGrowsDeeper = base.AfterPowerResponse(power);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(theStackGrowsDeeper);
            }
            else
            {
                this.GameController.ExhaustCoroutine(theStackGrowsDeeper);
                yield return null;
            }
            yield return null;
        }
    }
    public class UnloadCardController : CardController
    {
        public UnloadCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            //Show count of gun cards in play
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsGun, "gun"));
        }

        /// <summary>
        /// Warns first, then sets the number of UsePower phase actions this turn from a count of
        /// gun cards. With 2 guns in play the hero gets two power uses, and with none, zero.
        /// </summary>
        public override IEnumerator Play()
        {
            //If you have no gun cards in play, then you may not be able to use any powers this turn
            if (GetNumberOfGunsInPlay() == 0)
            {
                IEnumerator messageCoroutine = this.SendMessage("There are no gun cards in play, so " + this.TurnTaker.Name + " may not be able to use any powers this turn.", Priority.High);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(messageCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(messageCoroutine);
                    yield return null;
                }
            }

            //Set the number of powers usable this turn to the number of gun cards in play
            CardCriteria criteria = new CardCriteria();
            // The criteria require an owner of this turn taker, the "gun" keyword, and being in
            // play and not under a card. GetNumberOfGunsInPlay uses IsInPlayAndHasGameText and
            // IsGun instead, so the warning and the limit use different predicates.
            criteria.OwnedBy = this.TurnTaker;
            criteria.HasAnyOfTheseKeywords = new List<string>() { "gun" };
            criteria.IsInPlayAndNotUnderCard = true;
            IEnumerator phaseCountCoroutine = this.SetPhaseActionCountThisTurn(this.TurnTaker, Phase.UsePower, criteria);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(phaseCountCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(phaseCountCoroutine);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Used only to decide whether to send the warning. It counts cards owned by this turn
        /// taker that are in play with game text and IsGun.
        /// </summary>
        private int GetNumberOfGunsInPlay()
        {
            return GameController.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsGun && c.Owner == this.TurnTaker).Count();
        }
    }
}
