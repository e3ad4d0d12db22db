using System;
using System.Linq;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.FrictionTeam
{
    //-------------------------------------- Villains

    public class FrictionTeamCharacterCardController : VillainTeamCharacterCardController
    {
        public FrictionTeamCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The surge count is always shown on both sides of the character card because its
            // condition always returns true.
            SpecialStringMaker.ShowNumberOfCardsAtLocation(this.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsSurge, "surge"), () => true);
            SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        public override void AddSideTriggers()
        {
            // The front side holds the end-of-turn damage and the advanced damage reduction; only
            // the flipped side destroys hero cards. AddSideTrigger ties each trigger to its side
            // so they are swapped when the card flips.
            if (!this.Card.IsFlipped)
            {
                //At the end of the villain turn, Friction Team deals the hero target with the highest HP 1 melee damage.
                this.AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 1, DamageType.Melee), TriggerType.DealDamage));
                
                //Advanced: reduce damage dealt to Friction Team by 1.
                if (TurnTaker.IsAdvanced)
                {
                    // Advanced mode is checked when side triggers are set up, so the reduction
                    // only exists on the front side.
                    AddSideTrigger(AddReduceDamageTrigger((Card c) => c == this.CharacterCard, 1));
                }
            }


            //At the start of the villain turn, destroy 1 hero ongoing or equipment card.
            if (this.Card.IsFlipped)
            {
                // The destroy is not optional, so one matching hero ongoing or equipment card is
                // destroyed whenever one exists.
                this.AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, p => SelectAndDestroyCards(this.DecisionMaker, new LinqCardCriteria(c => c.IsHero && (c.IsOngoing || this.IsEquipment(c)), "hero ongoing or equipment"), 1, false), TriggerType.DestroyCard));
            }
        }
    }






    //-------------------------------------- Friction Team

    public class FrictionTeamTurnTakerController : TurnTakerController
    {
        public FrictionTeamTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {

        }

        public override IEnumerator StartGame()
        {
            // Both coroutines are created before either runs; Shock Dampeners enters play before
            // Stolen Gear in both branches.
            IEnumerator coroutine = base.PutCardIntoPlay_ShuffleDeck("ShockDampeners");
            IEnumerator putStolenGearCoroutine = base.PutCardIntoPlay_ShuffleDeck("StolenGear");

            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(putStolenGearCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                this.GameController.ExhaustCoroutine(putStolenGearCoroutine);
                yield return null;
            }

            yield break;
        }
    }





    //Shock Dampeners
    public class ShockDampenersCardController : CardController
    {
        /*
        Shock Dampeners
        Equipment -- Friction
        {Blank}: Prevent Lightning damage dealt to Friction.
        */

        public ShockDampenersCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // In challenge mode this card registers itself as a source of indestructibility and
            // shows that status in its hint.
            if (this.TurnTaker.IsChallenge)
            {
                this.AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
                this.SpecialStringMaker.ShowIfIndestructible();
            }
        }

        public override void AddTriggers()
        {
            this.AddImmuneToDamageTrigger(delegate (DealDamageAction dd)
            {
                // Only lightning damage to the villain character card is blocked; the card's own
                // self-dealt lightning damage is blocked too.
                return dd.Target == this.CharacterCard && dd.DamageType == DamageType.Lightning;
            });
        }

        public override bool AskIfCardIsIndestructible(Card card)
        {
            // This covers only this card itself, and only in challenge mode.
            return this.TurnTaker.IsChallenge && card == base.Card;
        }
    }






    //Stolen Gear
    public class StolenGearCardController : CardController
    {
        /*
        Stolen Gear
        Equipment - Friction
        At the end of the villain turn, Play the top card of the villain deck.
        */

        public StolenGearCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //At the end of the villain turn, play the top card of the villain deck
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => PlayTopCardOfDeck(this.TurnTakerController, false, 1, false, null, null, null, false, null, false, false, false), TriggerType.PlayCard, null);
        }
    }




    //-------------------------------------- Villains

    //Supersonic Streak
    public class SupersonicStreakCardController : FrictionCardController
    {
        /*
        Supersonic Streak
        You deal yourself 2 lightning damage. You deal the X hero targets with the highest HP 2 lightning damage each, where X is the number of surge cards in the villain trash.
        */

        public SupersonicStreakCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // X is read from the trash each time the hint is drawn, and the hint is hidden when X
            // is 0.
            this.SpecialStringMaker.ShowHighestHP(1, () => this.GetNumberOfSurgeCardsInTrash(), new LinqCardCriteria((Card c) => c.IsHero, "hero", true, false, "target", "targets"), null).Condition = (() => GetNumberOfSurgeCardsInTrash() > 0);
        }

        /// <summary>
        /// The self-damage comes first; Shock Dampeners can prevent it, because it is lightning
        /// damage dealt to the character card.
        /// </summary>
        public override IEnumerator Play()
        {
            //Deal yourself damage
            IEnumerator coroutine = DealDamage(this.CharacterCard, this.CharacterCard, 2, DamageType.Lightning);

            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }


            //Deal the hero targets with the highest HP damage, one for each surge card in the villain trash
            coroutine = DealDamageToHighestHP(
                this.CharacterCard,
                1,
                (Card c) => c.IsHero,
                (Card c) => 2,
                DamageType.Lightning,
                false,
                false,
                null, new Func<int>(GetNumberOfSurgeCardsInTrash));

            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }






    //-------------------------------------- Friction

    public class FrictionCardController : CardController
    {

        public FrictionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Every subclass shows the surge count in its hint, since their damage or target
            // counts depend on it.
            this.SpecialStringMaker.ShowNumberOfCardsAtLocation(this.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsSurge, "surge"));
        }


        protected int GetNumberOfSurgeCardsInTrash()
        {
            // Only this villain's own trash is counted; Blinding Surge counts all trashes
            // separately.
            return TurnTaker.Trash.Cards.Where(c => c.IsSurge).Count();
        }


    }



    //Argentium
    public class ArgentiumCardController : CardController
    {
        /*
        *Argentium
        At the end of the villain turn, Argentium deals the hero target with the lowest HP 1 projectile damage.
        While Guise is active in this game, targets dealt damage by Argentium cannot deal damage until the start of their next turn.
        */

        public ArgentiumCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithLowestHP(1);
        }

        public override void AddTriggers()
        {
            //At the end of the villain turn, Argentium deals the hero target with the lowest HP 1 projectile damage.
            this.AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.Card, (Card c) => c.IsHero, TargetType.LowestHP, 1, DamageType.Projectile, false, false, 1);

            //While Guise is active in this game, targets dealt damage by Argentium cannot deal damage until the start of their next turn.
            Func<DealDamageAction, bool> criteria = delegate(DealDamageAction dd)
            {
                // DidDealDamage excludes prevented or zero damage, and Guise is checked each time
                // damage is dealt, not only when triggers are added.
                return dd.DidDealDamage && dd.DamageSource.Card == base.Card && IsHeroActiveInThisGame("GuiseCharacter");
            };
            this.AddTrigger<DealDamageAction>(criteria, new Func<DealDamageAction, IEnumerator>(this.TargetsDealtDamageCannotDealDamageUntilTheStartOfNextTurnResponse), TriggerType.DealDamage, TriggerTiming.After, ActionDescription.DamageTaken, false, true, null, false, null, null);
        }
    }






    //Surge Strike
    public class SurgeStrikeCardController : FrictionCardController
    {
        //You deal yourself 1 lightning damage. 
        // Deal the hero target with the highest HP 1 melee damage for each surge card in the villain trash
        
        public SurgeStrikeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        public override IEnumerator Play()
        {
            //You deal yourself 1 lightning damage.
            IEnumerator coroutine = this.DealDamage(this.CharacterCard, this.CharacterCard, 1, DamageType.Lightning);

            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            //Deal the hero target with the highest HP 1 melee damage for each surge card in the villain trash
            Func<Card, int?> amount = (Card c) => GetNumberOfSurgeCardsInTrash();

            coroutine = this.DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, amount, DamageType.Melee);

            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield break;
        }
    }






    //Blinding Surge
    public class BlindingSurgeCardController : FrictionCardController
    {
        /*
        Blinding Surge
        Destroy 1 hero ongoing for each surge card in a trash, 
        and deal yourself 3 lightning damage.
        */
        public BlindingSurgeCardController(Card card, TurnTakerController turnTakerController) 
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            //destroys 1 hero ongoing for each surge card in a trash,
            Func<int> amount = () => base.GameController.FindCardsWhere(delegate(Card c)
            {
                return c.IsInTrash && c.IsSurge;
            }, true).Count<Card>();

            IEnumerator coroutine = SelectAndDestroyCards(this.DecisionMaker, 
                new LinqCardCriteria(
                    (Card c) => c.IsHero && c.IsOngoing, 
                    "hero ongoing"), 
                null, 
                false, null, 
                amount
            );

            //and deals you 3 lightning damage
            IEnumerator selfDamageCoroutine = this.DealDamage(this.CharacterCard, this.CharacterCard, 3, DamageType.Lightning);

            if (base.UseUnityCoroutines)
            {
                // The destroys finish before the self-damage, as the sequential coroutines require
                // in both branches.
                yield return this.GameController.StartCoroutine(coroutine);

                yield return this.GameController.StartCoroutine(selfDamageCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);

                base.GameController.ExhaustCoroutine(selfDamageCoroutine);
                yield return null;
            }

            yield break;
        }
    }







    //Synergy Surge
    public class SynergySurgeCardController : CardController
    {
        /*
        Synergy Surge
        You deal a villain target 2 lightning damage. 
        Then play the top card of the deck of each villain team, 
        in turn order.
        */
        public SynergySurgeCardController(Card card, TurnTakerController turnTakerController) 
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            //You deal a villain target 2 lightning damage. 
            IEnumerator coroutine = this.GameController.SelectTargetsAndDealDamage(this.DecisionMaker, new DamageSource(this.GameController, this.CharacterCard), 2, DamageType.Lightning, 1, false, 1, additionalCriteria: (Card card) => card.IsVillain, cardSource: GetCardSource());

            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            //Then play the top card of the deck of each villain team, 
            // in turn order.
            coroutine = base.PlayTopCardOfEachDeckInTurnOrder(tt => tt.IsVillainTeam, this.TurnTaker);

            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
           
            yield break;
        }
    }






    //The Hippo
    public class TheHippoCardController : CardController
    {
        /*
            The hippo
            At the end of the villain turn, the hippo deals the hero target with the highest HP 3 melee damage.
            While Haka is active in this game, damage dealt by hero targets to the villain character is redirected to the hippo.
        */
        public TheHippoCardController(Card card, TurnTakerController turnTakerController) 
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        public override void AddTriggers()
        {
            //At the end of the villain turn, the hippo deals the hero target with the highest HP 3 melee damage.
            this.AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.Card, (Card c) => c.IsHero, TargetType.HighestHP, 3, DamageType.Melee);

            //While Haka is active in this game, damage dealt by hero targets to the villain character is redirected to the hippo.
            this.AddRedirectDamageTrigger(
                (DealDamageAction dd) => IsHeroActiveInThisGame("HakaCharacter") && dd.DamageSource.IsHero && dd.DamageSource.IsTarget && dd.Target == this.CharacterCard, 
                () => this.Card /*hippo*/, 
                false);
        }
    }






    //Speedy Sidestep
    public class SpeedySidestepCardController : CardController
    {
        /*
        Speedy Sidestep
        When 5 or more damage would be dealt to the villain character, prevent that damage and destroy this card.
        */
        public SpeedySidestepCardController(Card card, TurnTakerController turnTakerController) 
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //When 5 or more damage would be dealt to the villain character, prevent that damage and destroy this card.
            this.AddPreventDamageTrigger(
                (DealDamageAction dd) => dd.Target == this.CharacterCard && dd.Amount >= 5,  
                (DealDamageAction dd) => this.DestroyCard(this.Card), 
                new TriggerType[1] { TriggerType.DestroyCard }
            );
        }
    }




    //Unchecked Acceleration
    public class UncheckedAccelerationCardController : CardController
    {
        /*
        Unchecked Acceleration
        You deal the hero target with the highest HP 3 melee damage. You deal yourself 2 lightning damage.
        */
        public UncheckedAccelerationCardController(Card card, TurnTakerController turnTakerController) 
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1);
        }

        public override IEnumerator Play()
        {
            //You deal the hero target with the highest HP 3 melee damage.
            IEnumerator coroutine = DealDamageToHighestHP(CharacterCard, 1, card => card.IsHero, 3, DamageType.Melee, false, false);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            //You deal yourself 2 lightning damage.
            coroutine = this.DealDamage(this.CharacterCard, this.CharacterCard, 2, DamageType.Lightning);

            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }



    //Unhealthy Speed
    public class UnhealthySpeedCardController : CardController
    {
        /*
        Unhealthy Speed
        You deal yourself 1 lightning damage. 
        Deal 1 melee damage to each hero target. 
        Play the top card of the villain deck.
        */

        public UnhealthySpeedCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            //Deal 1 melee damage to each hero target.
            IEnumerator coroutine = base.DealDamage(this.CharacterCard, card => card.IsHero, 1, DamageType.Melee);

            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            //You deal yourself 1 lightning damage.
            coroutine = this.DealDamage(this.CharacterCard, this.CharacterCard, 1, DamageType.Lightning);

            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            //Play the top card of the villain deck.
            coroutine = base.PlayTopCardOfDeck(this.TurnTakerController, false, 1, false, null, null, null, false, null, false, false, false);

            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }

    //Highbrow
    public class HighbrowCardController : CardController
    {
        /*
        Highbrow
        The first time a hero card enters play each turn, Highbrow deals the hero target with the highest HP 1 energy damage. 
        While Parse is active in this game, increase damage that Highbrow deals by 1.
        */

        public HighbrowCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1);
        }

        /// <summary>
        /// This turn-scoped property key makes the damage fire only for the first hero card that
        /// enters play each turn.
        /// </summary>
        const string FirstCard = "FirstCard";

        public override void AddTriggers()
        {
            //The first time a hero card enters play each turn, deal the hero target with the highest HP 1 energy damage.
            this.AddTrigger<CardEntersPlayAction>((CardEntersPlayAction c) => c.CardEnteringPlay.IsHero && !this.HasBeenSetToTrueThisTurn(FirstCard), DealDamageReponse, TriggerType.PlayCard, TriggerTiming.After, ActionDescription.Unspecified, false, true);

            //While Parse is active in this game, increase damage that Highbrow deals by 1.
            AddIncreaseDamageTrigger((DealDamageAction dd) => IsHeroActiveInThisGame("ParseCharacter") && dd.DamageSource.IsSameCard(Card), 1);
        }



        private IEnumerator DealDamageReponse(CardEntersPlayAction a)
        {
            // The flag is set before the damage, so hero cards that enter play during this
            // response do not fire it again. It is only set for real actions, so previews do not
            // use up the turn's trigger.
            this.SetCardPropertyToTrueIfRealAction(FirstCard);

            // Highbrow itself is the damage source, which is what the Parse increase checks.
            IEnumerator coroutine = DealDamageToHighestHP(this.Card, 1, card => card.IsHero, 1, DamageType.Energy);

            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield break;
        }
    }
}
