/*
 * One-shot villain cards whose Play coroutines mostly deal damage, destroy cards or play cards.
 * Damage calls usually pass a null source and a TargetInfo, so the engine chooses the villain
 * target with the highest or lowest HP as the source. The damage then goes to hero targets picked
 * by their own HP criterion. Two cards look up the card with identifier "TheShrineOfTheEnnead" and
 * play a card from under it. Every step follows the same pattern: in Unity the coroutine is
 * started, otherwise it is exhausted synchronously.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public class BlastOfFlameCardController : CardController
    {
        public BlastOfFlameCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Both highest-HP targets are shown because Play uses one as the damage source and the
            // other as the recipient.
            SpecialStringMaker.ShowVillainTargetWithHighestHP();
            SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        /// <summary>
        /// The highest-HP villain target deals H - 1 fire damage to the single hero target with the
        /// highest HP. With H = 4 that is 3 damage.
        /// </summary>
        public override IEnumerator Play()
        {
            //Deal 1 Target with the Highest HP {H - 1} Fire damage.
            IEnumerator coroutine = DealDamageToHighestHP(null, 1, (Card c) => c.IsHero, H - 1, DamageType.Fire, false, false, null, 1, null, new TargetInfo(HighestLowestHP.HighestHP, 1, 1, new LinqCardCriteria((Card c) => c.IsVillain, "The villain target with the highest HP")));

            // Unity coroutines are yielded through the engine. Otherwise the work finishes before
            // returning, and null is yielded once.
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
    

    public class DeathsGraspCardController : CardController
    {
        public DeathsGraspCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowVillainTargetWithLowestHP();
            SpecialStringMaker.ShowHeroTargetWithLowestHP();
        }

        /// <summary>
        /// Lowest-HP counterpart of Blast of Flame: the lowest-HP villain target deals H - 2
        /// infernal damage to the lowest-HP hero target. With H = 3 that is 1 damage.
        /// </summary>
        public override IEnumerator Play()
        {
            //The villain Target with the Lowest HP deals the hero Target with the Lowest HP {H - 2} Infernal damage.
            IEnumerator coroutine = DealDamageToLowestHP(null, 1, (Card c) => c.IsHero, H - 2, DamageType.Infernal, false, false, null, 1, new TargetInfo(HighestLowestHP.LowestHP, 1, 1, new LinqCardCriteria((Card c) => c.IsVillain, "The villain target with the lowest HP")));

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


    public class ElementalStormCardController : CardController
    {
        public ElementalStormCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows the lowest-HP villain target because that target becomes the damage source.
            SpecialStringMaker.ShowVillainTargetWithLowestHP();
        }

        public override IEnumerator Play()
        {
            //*Deal 1 Target with the Lowest HP 1 Lightning damage, 1 Fire damage and 1 Cold damage. 
            List<Card> storedResults = new List<Card>();
            // Fills storedResults with the one lowest-HP villain target. The coroutine must finish
            // before the list is read.
            IEnumerator coroutine = FindTargetsWithLowestHitPoints(1, 1, (Card c) => c.IsVillain, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // If there is no villain target the list is empty, and the card does nothing further.
            Card card = storedResults.FirstOrDefault();
            if (card != null)
            {
                // Builds three separate 1-damage instances of different types, all from the same
                // villain source. Each has a null target, so the hero criterion passed to
                // DealMultipleInstancesOfDamage decides who receives them.
                List<DealDamageAction> damages = new List<DealDamageAction>();
                damages.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, card), null, 1, DamageType.Lightning));
                damages.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, card), null, 1, DamageType.Fire));
                damages.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, card), null, 1, DamageType.Cold));
                coroutine = DealMultipleInstancesOfDamage(damages, (Card c) => c.IsHero);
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

    public class MassOverheatingCardController : CardController
    {
        public MassOverheatingCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The highest-HP villain target is shown because it deals the fire damage after the
            // equipment step.
            SpecialStringMaker.ShowVillainTargetWithHighestHP();
        }

        /// <summary>
        /// First the DecisionMaker selects and destroys H - 1 equipment cards, for example 3 with H
        /// = 4. Damage is dealt only after that coroutine finishes.
        /// </summary>
        public override IEnumerator Play()
        {
            //Destroy {H - 1} equipment Card(s).
            IEnumerator coroutine = this.SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => this.IsEquipment(c), "equipment"), H - 1);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            //Deal each hero {H - 2} fire damage.
            coroutine = this.DealDamage(null, (Card c) => c.IsHero, H - 2, DamageType.Fire, false, false, null, null, null, false, null, new TargetInfo(HighestLowestHP.HighestHP, 1, 1, new LinqCardCriteria((Card c) => c.IsVillain, "The villain target with the highest HP")));
            // The preceding call deals H - 2 fire damage to each hero target, with the highest-HP
            // villain target chosen as source through TargetInfo.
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
    

    public class RiseToPowerCardController : CardController
    {
        public RiseToPowerCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            //Bring into play the top card of this card's deck. {K} If a card is under this card, bring it into play.
            Card monument = this.FindCardsWhere((Card c) => c.Identifier == "TheShrineOfTheEnnead").FirstOrDefault();
            // The shrine is the first card with that identifier, or null if none is found. With no
            // shrine, the under-card step is skipped entirely, including the message.
            IEnumerator coroutine;

            if (monument != null)
            {
                // TopCard is null when nothing is under the shrine, which leads to the message
                // branch instead of a play.
                Card top = monument.UnderLocation.TopCard;
                if (top != null)
                {
                    coroutine = this.PlayCard(top, true);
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
                    coroutine = this.SendMessage("There are no cards under the Shrine of the Ennead for Rise to Power to bring into play.");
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
            // The top villain card is played in every case, after any shrine card has resolved.
            coroutine = this.PlayTheTopCardOfTheVillainDeckResponse(null);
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
    /// The highest-HP villain target deals H - 2 fire damage to the single hero target with the
    /// highest HP.
    /// </summary>
    public class SunsFuryCardController : CardController
    {
        public SunsFuryCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowVillainTargetWithHighestHP();
        }

        /// <summary>
        /// With H = 4 the hero target with the highest HP takes 2 fire damage.
        /// </summary>
        public override IEnumerator Play()
        {
            //Deal 1 target with the Highest HP {H - 2} Fire damage.
            IEnumerator coroutine = DealDamageToHighestHP(null, 1, (Card c) => c.IsHero, H - 2, DamageType.Fire, false, false, null, 1, null, new TargetInfo(HighestLowestHP.HighestHP, 1, 1, new LinqCardCriteria((Card c) => c.IsVillain, "The villain target with the highest HP")));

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
    

    public class TasteOfImmortalityCardController : CardController
    {
        public TasteOfImmortalityCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }
        public override IEnumerator Play()
        {
            //Choose a villain Target. That target regains {H - 1} HP. Bring into play the bottom card of this card's deck. {K} If a card is under this card, bring it into play
            Card monument = this.FindCardsWhere((Card c) => c.Identifier == "TheShrineOfTheEnnead").FirstOrDefault();
            // Same shrine lookup as Rise to Power, but it takes the bottom card from under the
            // shrine rather than the top one.
            IEnumerator coroutine;

            if (monument != null)
            {
                Card bottom = monument.UnderLocation.BottomCard;
                if (bottom != null)
                {
                    coroutine = this.PlayCard(bottom,true);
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
                    coroutine = this.SendMessage("There are no cards under the Shrine of the Ennead for Taste of Immortality to bring into play.");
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
            // The healing runs after the shrine step whether or not a card was found. The villain
            // target is chosen through DecisionMaker and regains H - 1 HP, for example 3 with H =
            // 4.
            coroutine = this.GainHP(this.DecisionMaker, (Card c) => c.IsVillain, H - 1);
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
    

    public class TheDesertsWrathCardController : CardController
    {
        public TheDesertsWrathCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowVillainTargetWithLowestHP();
        }

        /// <summary>
        /// X is the number of environment cards actually destroyed. If 2 are destroyed, the
        /// lowest-HP villain target deals each hero target 2 projectile damage. If none are
        /// destroyed, X is 0.
        /// </summary>
        public override IEnumerator Play()
        {
            //Destroy environment cards. The villain target with the lowest HP deals each hero X projectile damage, where X is the number of cards destroyed.
            IEnumerator coroutine = DestroyCardsAndDoActionBasedOnNumberOfCardsDestroyed(DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment"), X => DealDamage(null, (Card c) => c.IsHero, X, DamageType.Projectile, false, false, null, null, null, false, null, new TargetInfo(HighestLowestHP.LowestHP, 1, 1, new LinqCardCriteria((Card c) => c.IsVillain, "The villain target with the lowest HP"))), true);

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

    
    public class TheGraveBeckonsCardController : CardController
    {
        public TheGraveBeckonsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            
        }

        /// <summary>
        /// The HasValue check skips cards without hit points before comparing. The bound is
        /// inclusive, so a target at 3 HP is destroyed and one at 4 HP stays.
        /// </summary>
        public override IEnumerator Play()
        {
            //Destroy all non-Villain targets with 3 or less HP.
            IEnumerator coroutine = this.DestroyCards(DecisionMaker, (Card c) => !c.IsVillain && c.HitPoints.HasValue && c.HitPoints.Value <= 3);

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
