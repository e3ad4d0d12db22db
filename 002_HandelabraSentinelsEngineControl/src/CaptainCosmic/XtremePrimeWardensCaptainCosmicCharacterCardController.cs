/*
 * Runs a hero character card whose power has this card deal 1 Energy damage to a chosen target.
 * Unless that target was destroyed, each construct in play may then add 1 Energy damage to the
 * same target. Before each pick DoesConstructDamageContinue supplies the allowed count;
 * ConstructDamageResponse records the pick in actedConstructs and deals the damage, and UsePower
 * clears the list afterward. The incapacitated abilities let a player use a power or a hero gain 1
 * HP. A third one lets a hero deal itself up to 3 Energy damage, then play or draw as many cards
 * as the Energy damage it took this turn.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{

    public class XtremePrimeWardensCaptainCosmicCharacterCardController : HeroCharacterCardController
    {
        /// <summary>
        /// Constructs picked in the current damage loop. The count callback and the response share
        /// it, and UsePower empties it when the loop finishes.
        /// </summary>
        private List<Card> actedConstructs;

        public XtremePrimeWardensCaptainCosmicCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

            actedConstructs = new List<Card>();
        }


        /// <summary>
        /// The index parameter is not read, so every power index runs the same sequence.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {

            //-> 1 target -> Deal 1 Damage.
            var storedDamage = new List<DealDamageAction>();
            // storedDamage collects the damage action so the follow-up can read its target and
            // whether that target was destroyed.
            IEnumerator coroutine = SelectTargetAndDealDamage(base.Card, 1, DamageType.Energy, false, false, null, null, storedDamage, false, false, null, null, true, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // if that target isn't destroyed, each construct may deal the same target 1 damage.
            DealDamageAction dd = storedDamage.FirstOrDefault<DealDamageAction>();
            // With no damage action, no target was chosen, so no construct damage follows. A
            // destroyed target also ends the power here.
            if (dd != null && !dd.DidDestroyTarget)
            {

                // Captured so that the count callback and each construct's damage both aim at this
                // same card.
                Card target = dd.Target;

                var constructDecision = new SelectCardsDecision(
                    base.GameController, //> Controller
                    base.DecisionMaker, // DecisionMaker
                    (Card c) => c.IsInPlay && c.IsConstruct, // crietiria
                    SelectionType.CardToDealDamage, // selection type
                    null,
                    false,
                    null,
                    true,
                    true,
                    false,
                    (Func<int>)(() => this.DoesConstructDamageContinue(target)), // rechecked after each selection, returns 0 once the target is gone
                    null,
                    null,
                    null,
                    GetCardSource(null) // cardSource
                    );

                // Each pick runs ConstructDamageResponse at once. The count is rechecked between
                // picks, so the loop stops as soon as the target is being destroyed or has left
                // play.
                IEnumerator constructE = base.GameController.SelectCardsAndDoAction(
                    constructDecision,
                    (SelectCardDecision sc) => this.ConstructDamageResponse(sc, target),
                    null,
                    null,
                    GetCardSource(null),
                    null);

                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(constructE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(constructE);
                    yield return null;
                }

                //Clear the list to prepare for later calls of this function
                actedConstructs.Clear();

            }

        }


        /// <summary>
        /// Returns 0 once the target is being destroyed or is no longer in play, which stops
        /// further picks. Otherwise it returns constructs already chosen plus unchosen constructs
        /// in play; with three constructs and one chosen it gives 1 + 2 = 3.
        /// </summary>
        private int DoesConstructDamageContinue(Card target)
        {

            if (!target.IsBeingDestroyed && target.Location.IsInPlay && !target.IsBeingDestroyed)
            {
                int constructsLeft = base.FindCardsWhere((Card c) => c.IsConstruct && c.IsInPlay).Except(this.actedConstructs).Count();
                return this.actedConstructs.Count<Card>() + constructsLeft;
            }
            else return 0;
        }


        private IEnumerator ConstructDamageResponse(SelectCardDecision sc, Card target)
        {
            // store the card selected by the decision
            Card construct = sc.SelectedCard;
            // Added before the damage, so the construct counts as acted even if the damage
            // exchange removes it from play.
            this.actedConstructs.Add(construct);
            // Damage 1 on chosen target
            IEnumerator damage = DealDamage(construct, target, 1, DamageType.Energy);
                        
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damage);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damage);
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Index 0 lets a player use a power, 1 lets one hero gain 1 HP, and 2 runs the self-damage
        /// ability. Other indexes do nothing.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    //One player may use a power now.
                    IEnumerator coroutine = this.SelectHeroToUsePower(base.DecisionMaker, false, true, false, null, null, true, true);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    break;
                case 1:
                    //One hero may gain 1hp.
                    coroutine = this.SelectAndGainHP(DecisionMaker, 1, false, (Card c) => c.IsHero, 1, null, false);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    break;
                case 2:
                    {
                        //One hero may deal itself up to 3 Energy damage.
                        //That hero may then play or draw as many cards as the Energy damage it took this turn.
                        var storedHero = new List<SelectCardDecision>();
                        // Only hero character cards in play with game text that are not
                        // incapacitated or out of game can be chosen.
                        coroutine = base.SelectCard(base.DecisionMaker, SelectionType.DealDamageSelf, new LinqCardCriteria((Card c) => c.IsInPlayAndHasGameText && c.IsHero && c.IsCharacter && !c.IsIncapacitatedOrOutOfGame, "hero", false, false, null, null), storedHero, false, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        SelectCardDecision choice = storedHero.FirstOrDefault();
                        if (choice != null && choice.SelectedCard != null)
                        {
                           
                            Card heroCard = choice.SelectedCard;

                            // The number is chosen by the selected hero's controller, not by this
                            // card's decision maker, and ranges from 0 to 3.
                            HeroTurnTakerController hero = FindHeroTurnTakerController(heroCard.Owner.ToHero());
                            var decision = new List<SelectNumberDecision>();
                            coroutine = base.SelectNumber(hero, SelectionType.DealDamage, 0, 3, false, false, null, decision);
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(coroutine);
                                yield return null;
                            }
                            SelectNumberDecision selected = decision.FirstOrDefault<SelectNumberDecision>();
                            // SelectedNumber is nullable; without a number, no damage and no play
                            // or draw follows.
                            if (selected != null && selected.SelectedNumber != null)
                            {
                                int amount = 0;
                                amount = selected.SelectedNumber.Value;

                                //deal heroCard amount damage
                                coroutine = DealDamage(heroCard, heroCard, amount, DamageType.Energy);
                                if (UseUnityCoroutines)
                                {
                                    yield return GameController.StartCoroutine(coroutine);
                                }
                                else
                                {
                                    GameController.ExhaustCoroutine(coroutine);
                                    yield return null;
                                }

                                //get how many damage the card dealt and create the list of cards to play/draw with the heroCard
                                var viableDamageList = from ddje in Journal.DealDamageEntriesThisTurn()
                                                       where ddje.TargetCard == heroCard && ddje.DamageType == DamageType.Energy
                                                       select ddje;
                                // The play/draw count sums every Energy damage entry this turn
                                // with the hero as target, not only the damage just dealt. For
                                // example, 2 Energy damage taken earlier this turn plus 3 now
                                // gives 5. If the self-damage was reduced to 1, the journal holds
                                // 1 and the total is 3.
                                int numbToPlayDraw = 0;
                                foreach (var ddje in viableDamageList)
                                {
                                    numbToPlayDraw += ddje.Amount;
                                }

                                List<Function> options = new List<Function>();
                                // Each option is enabled only if the hero can currently play or
                                // draw cards. SelectAndPerformFunction shows the message when
                                // neither option is enabled.
                                Function option = new Function(hero, string.Format("Play {0} cards", numbToPlayDraw), SelectionType.PlayCard, () => this.SelectAndPlayCardsFromHand(hero, numbToPlayDraw, false, 0, null), new bool?(this.CanPlayCards(hero)), null);
                                options.Add(option);
                                option = new Function(hero, string.Format("Draw {0} cards", numbToPlayDraw), SelectionType.DrawCard, () => this.DrawCards(hero, numbToPlayDraw), new bool?(this.CanDrawCards(hero)), null);
                                options.Add(option);
                                
                                List<Card> mustHeroCardPlayList = new List<Card>
                                {
                                    this.CharacterCard
                                };
                                coroutine = base.SelectAndPerformFunction(hero, options, false, null, null, "Cannot play or draw cards!", mustHeroCardPlayList);
                                if (base.UseUnityCoroutines)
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
                    }
                    break;
                
                default:
                    break;
            }
            yield break;
        }
    }
}
