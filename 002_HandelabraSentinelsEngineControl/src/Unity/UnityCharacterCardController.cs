/*
 * Hero character card. Its power destroys a selected equipment card and, only if one was
 * destroyed, plays a mechanical golem from this hero's hand. Three incapacitated abilities let a
 * hero draw, let a hero play, or heal the lowest-HP hero target by 2. Special strings list
 * equipment in play and, once the card is flipped, name the target the heal would pick.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class UnityCharacterCardController : HeroCharacterCardController
    {
        public UnityCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowListOfCardsInPlay(new LinqCardCriteria((c) => IsEquipment(c), "equipment"));
            // Shows the lowest-HP hero target, even while incapacitated, because incapacitated
            // ability 2 heals that target.
            var incapacitatedString = SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);
            incapacitatedString.Condition = () => Card.IsFlipped;
            incapacitatedString.ShowWhileIncapacitated = true;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            List<DestroyCardAction> destroyActions = new List<DestroyCardAction>();
            // Destroy results go into destroyActions so the next step can tell whether anything
            // was actually destroyed.
            IEnumerator destroyCoroutine = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((c) => IsEquipment(c), "equipment"), false, destroyActions);
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(destroyCoroutine);
            else
            {
                GameController.ExhaustCoroutine(destroyCoroutine);
                yield return null;
            }

            // With no equipment to destroy, or a destroy that did not happen, no golem is played.
            if (DidDestroyCard(destroyActions))
            {
                // Only cards that are in this hero's hand and are mechanical golems can be chosen.
                IEnumerator coroutine = SelectAndPlayCard(DecisionMaker, (c) => c.Location == this.HeroTurnTakerController.HeroTurnTaker.Hand && c.IsMechanicalGolem, noValidCardsMessage: "There are no mechanical golems in " + this.TurnTaker.Name + "'s hand.");
                if (base.UseUnityCoroutines)
                    yield return this.GameController.StartCoroutine(coroutine);
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            // An index other than 0, 1 or 2 matches no case and just reaches the final yield.
            switch (index)
            {
                case 0:
                    {
                        IEnumerator drawCoroutine = SelectHeroToDrawCard(HeroTurnTakerController);
                        if (UseUnityCoroutines)
                            yield return GameController.StartCoroutine(drawCoroutine);
                        else
                        {
                            GameController.ExhaustCoroutine(drawCoroutine);
                            yield return null;
                        }
                        break;
                    }
                case 1:
                    {
                        IEnumerator playCoroutine = SelectHeroToPlayCard(HeroTurnTakerController);
                        if (UseUnityCoroutines)
                            yield return GameController.StartCoroutine(playCoroutine);
                        else
                        {
                            GameController.ExhaustCoroutine(playCoroutine);
                            yield return null;
                        }
                        break;
                    }
                case 2:
                    {
                        List<Card> healTargets = new List<Card>();
                        // Fills healTargets with at most one hero target, the one with the lowest
                        // HP.
                        IEnumerator findTargetsCoroutine = GameController.FindTargetWithLowestHitPoints(1, (c) => c.IsHero, healTargets, cardSource: GetCardSource());
                        if (UseUnityCoroutines)
                            yield return GameController.StartCoroutine(findTargetsCoroutine);
                        else
                        {
                            GameController.ExhaustCoroutine(findTargetsCoroutine);
                            yield return null;
                        }
                        // If no hero target exists the list stays empty and nobody is healed.
                        if (healTargets.Count() > 0)
                        {
                            IEnumerator healCoroutine = GainHP(healTargets.FirstOrDefault(), 2);
                            if (UseUnityCoroutines)
                                yield return GameController.StartCoroutine(healCoroutine);
                            else
                            {
                                GameController.ExhaustCoroutine(healCoroutine);
                                yield return null;
                            }
                        }
                        break;
                    }
            }

            yield return null;
        }
    }
}
