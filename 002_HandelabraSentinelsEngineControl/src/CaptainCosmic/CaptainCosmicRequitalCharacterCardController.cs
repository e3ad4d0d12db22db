/*
 * Runs a hero character card whose power and incapacitated abilities revolve around construct
 * cards. The power reveals the top three deck cards, and once at least four constructs are in play
 * it lets each construct in turn deal this card damage. actedConstructs carries the constructs
 * already chosen between the count callback and the per-selection response, and it is cleared
 * after the loop. When flipped, a side trigger turns destruction of a construct into removal from
 * the game, and the RemoveCardsFromGame override gathers all constructs under the character card
 * instead of leaving them out of the game. The incapacitated abilities bring those constructs
 * back, move them between play areas, let one deal damage or give all of them HP.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{

    public class CaptainCosmicRequitalCharacterCardController : HeroCharacterCardController
    {
        /// <summary>
        /// Constructs already picked during the current power's damage loop.
        /// ConstructDamageResponse adds to it, DoesConstructDamageContinue reads it, and UsePower
        /// empties it when the loop ends so the next use starts from zero.
        /// </summary>
        private List<Card> actedConstructs;

        public CaptainCosmicRequitalCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Only show those speciialStrings when the card is unflipped
            SpecialString specialString = base.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsInPlay && c.IsConstruct, "construct", true, false, null, null), null, null);
            // Condition is a delegate, so the check follows the card's current side rather than
            // its side at construction, and both counts disappear once the character card is
            // flipped.
            specialString.Condition = () => !CharacterCard.IsFlipped;
            // Counts construct cards in the deck itself, separate from the in-play count above.
            SpecialString constructsInDeckString = base.SpecialStringMaker.ShowNumberOfCardsAtLocation(base.TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsConstruct, "construct", true, false, null, null), null);
            constructsInDeckString.Condition = () => !CharacterCard.IsFlipped;

            actedConstructs = new List<Card>();
        }



        /// <summary>
        /// Reveals the top three deck cards and lets the player move them in any order, with the
        /// play area as the only destination and the trash also passed to the reveal helper. If
        /// four or more constructs are then in play, it runs the optional construct damage loop
        /// against this card. The index parameter is not read, so every power index behaves the
        /// same.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            
            var results = new List<MoveCardDestination>();
            results.Add(new MoveCardDestination(base.TurnTaker.PlayArea));
            IEnumerator e = this.RevealTheTopCardsOfDeck_MoveInAnyOrder(DecisionMaker, TurnTaker, 3, results, true,
                                                                        true, base.TurnTaker.Trash, true);
            // Each coroutine in this class is either yielded through Unity or run to completion
            // synchronously, depending on UseUnityCoroutines. Either way it finishes before the
            // next step starts.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }

            // The count is taken after the reveal, so constructs that the reveal just played count
            // toward the threshold. For example, three in play plus one revealed and played gives
            // four, which starts the loop.
            if (FindCardsWhere((Card c) => c.IsInPlay && c.IsConstruct).Count() >= 4)
            {
                //Each construct may deal this card 2 Psychic damage.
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
                    (Func<int>)(() => this.DoesConstructDamageContinue()), // rechecked after each selection, returns 0 once this card is incapacitated
                    null,
                    null,
                    null,
                    GetCardSource(null) // cardSource
                    );

                // Each selected construct runs ConstructDamageResponse at once. The decision asks
                // DoesConstructDamageContinue again before the next pick, so the loop shrinks when
                // constructs leave play and ends when this card is incapacitated.
                IEnumerator constructE = base.GameController.SelectCardsAndDoAction(
                    constructDecision,
                    (SelectCardDecision sc) => this.ConstructDamageResponse(sc),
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
        /// Gives the total number of selections the decision allows: constructs already chosen plus
        /// in-play constructs not yet chosen. With four constructs and two chosen it returns 2 + 2
        /// = 4, so two picks remain; if one unchosen construct is destroyed meanwhile it returns 3.
        /// Excluding actedConstructs keeps a chosen construct that is still in play from being
        /// counted twice. While the character card is incapacitated or out of game it returns 0.
        /// </summary>
        private int DoesConstructDamageContinue()
        {

            if (!CharacterCard.IsIncapacitatedOrOutOfGame)
            {
                int constructsLeft = base.FindCardsWhere((Card c) => c.IsConstruct && c.IsInPlay).Except(this.actedConstructs).Count();
                return this.actedConstructs.Count<Card>() + constructsLeft;
            }
            else return 0;
        }


        private IEnumerator ConstructDamageResponse(SelectCardDecision sc)
        {
            // store the card selected by the decision
            Card construct = sc.SelectedCard;
            // Recorded before the damage is dealt, so the construct already counts as acted when
            // the count is rechecked, even if it leaves play during the damage.
            this.actedConstructs.Add(construct);
            // Damage 2 target (herself)
            IEnumerator heroSelf = DealDamage(construct, Card, 2, DamageType.Psychic);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(heroSelf);
            }
            else
            {
                base.GameController.ExhaustCoroutine(heroSelf);
                yield return null;
            }           

        }


        /// <summary>
        /// Moves each non-character card that is not off to the side out of the game. It then
        /// collects all construct cards under this character card, registers an inhibitor exception
        /// for each of their controllers and shuffles that pile. The bulk move runs first, so the
        /// construct move afterward takes constructs from wherever the first step put them.
        /// </summary>
        protected override IEnumerator RemoveCardsFromGame(IEnumerable<Card> cards)
        {
            // Character cards and off-to-the-side cards are left where they are.
            cards = from c in cards
                    where !c.IsCharacter && !c.Location.IsOffToTheSide
                    select c;
            IEnumerator moveCards = BulkMoveCards(cards, base.TurnTakerControllerWithoutReplacements.TurnTaker.OutOfGame, false, null, true, true, null, false);
            Log.Debug("All of " + base.TurnTakerControllerWithoutReplacements.Name + "'s cards are removed from the game except Construct cards.");

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(moveCards);
            }
            else
            {
                base.GameController.ExhaustCoroutine(moveCards);
                yield return null;
            }


            IEnumerator message = this.SendMessage("Put all construct cards under " + CharacterCard.Title + " and shuffle them.", Priority.High, null, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(message);
            }
            else
            {
                base.GameController.ExhaustCoroutine(message);
                yield return null;
            }  

            // Matches constructs in any location, not only those in play.
            IEnumerable<Card> constructs = base.FindCardsWhere((Card c) => c.IsConstruct);
            moveCards = BulkMoveCards(constructs, base.CharacterCard.UnderLocation);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(moveCards);
            }
            else
            {
                base.GameController.ExhaustCoroutine(moveCards);
                yield return null;
            }

            // Prevent possibles cases where the construct are moved to the played areas by others cards
            foreach (Card construct in constructs)
            {
                CardController cardController = base.FindCardController(construct);
                // The predicate accepts every game action. The only removal shown is in
                // RemoveConstructFromGameResponse, for the card being destroyed.
                base.GameController.AddInhibitorException(cardController, (GameAction ga) => true);

            }



            // Shuffling last randomizes which construct IncapConstructFromUnderCardResponse takes
            // from the top.
            IEnumerator shuffleCards = this.ShuffleLocation(base.CharacterCard.UnderLocation);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(shuffleCards);
            }
            else
            {
                base.GameController.ExhaustCoroutine(shuffleCards);
                yield return null;
            }
        }


        public override void AddSideTriggers()
        {

            // Checked when side triggers are added, so the construct trigger exists only for the
            // flipped side.
            if (Card.IsFlipped)
            {
                // When a construct would be destroyed, it is removed from the game instead.
                base.AddSideTrigger(base.AddTrigger<DestroyCardAction>((DestroyCardAction d) => d.CardToDestroy.Card.IsConstruct,
                    new Func<DestroyCardAction, IEnumerator>(RemoveConstructFromGameResponse), TriggerType.RemoveFromGame, TriggerTiming.Before));

            }
        }

        /// <summary>
        /// Runs before a construct is destroyed. If the construct can be moved out of the game, the
        /// destruction is cancelled, the card goes to the out-of-game location of its TurnTaker,
        /// and a message names it; the three coroutines are built up front but run in that order.
        /// If it cannot be moved, the destruction goes ahead. In both cases the inhibitor exception
        /// for that card is removed afterward.
        /// </summary>
        private IEnumerator RemoveConstructFromGameResponse(DestroyCardAction d)
        {
            if (d.CardToDestroy.CanBeMovedOutOfGame)
            {
                IEnumerator coroutine = base.CancelAction(d, false, true);

                IEnumerator movecoroutine = this.MoveCard(d.CardToDestroy.Card, d.CardToDestroy.TurnTaker.OutOfGame, false, false, false, true, false, null, null, null, false, false, false);
                IEnumerator messagecoroutine = this.SendMessage(this.Card.Title + " removes " + d.CardToDestroy.Card.Title + " from the game!", Priority.Medium,
                                                                d.CardToDestroy.Card.ToEnumerable<Card>());
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                    yield return base.GameController.StartCoroutine(movecoroutine);
                    yield return base.GameController.StartCoroutine(messagecoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    base.GameController.ExhaustCoroutine(movecoroutine);
                    base.GameController.ExhaustCoroutine(messagecoroutine);
                    yield return null;
                }         
            }
            base.GameController.RemoveInhibitorException(d.CardToDestroy);
        }


        /// <summary>
        /// Moves the top card under this character card into the play area. It needs the pile to be
        /// non-empty, and UseIncapacitatedAbility offers this option only while the under location
        /// has cards.
        /// </summary>
        private IEnumerator IncapConstructFromUnderCardResponse()
        {
            Card topCard = this.CharacterCard.UnderLocation.TopCard;
            IEnumerator coroutine = this.MoveCard(topCard, base.TurnTaker.PlayArea, false, true, false, true, false, null, null, null, false, false, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        /// <summary>
        /// Lets the player choose one of the constructs captured when the ability started. It then
        /// asks that construct's controller where it could be played, limited to turn takers whose
        /// play area is not the one holding the construct now. The first offered destination is
        /// used; if none is offered, a message is sent and the construct stays put.
        /// </summary>
        private IEnumerator IncapConstructFromAnotherPlayAreaResponse(IEnumerable<Card> viableConstructs)
        {
            var storedConstruct = new List<SelectCardDecision>();
            IEnumerator coroutine = base.SelectCard(base.DecisionMaker, SelectionType.MoveCardToPlayArea, viableConstructs, storedConstruct, false, false, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }

            SelectCardDecision choice = storedConstruct.FirstOrDefault();
            if (choice != null && choice.SelectedCard != null)
            {
                Card construct = choice.SelectedCard;
                // Comparing against HighestRecursiveLocation also rules out the current play area
                // when the construct sits inside a nested location there.
                LinqTurnTakerCriteria criteria = new LinqTurnTakerCriteria((TurnTaker tt) => tt.PlayArea != construct.Location.HighestRecursiveLocation);
                List<MoveCardDestination> destinationList = new List<MoveCardDestination>();
                coroutine = FindCardController(construct).DeterminePlayLocation(destinationList,
                    false, null,
                    null,
                    criteria);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                if (destinationList.Count() > 0)
                {
                    MoveCardDestination destination = destinationList.FirstOrDefault();
                    coroutine = MoveCard(construct, destination.Location, false, false, false, false, false, null, null, null, false, false, false);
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
                else
                {
                    coroutine = SendMessage("There are no viable locations to move this construct to.");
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
            yield break;
        }



        /// <summary>
        /// Index 0 chooses between the two construct moves, 1 lets one construct damage a chosen
        /// target, and 2 gives every construct in play 1 HP. Any other index does nothing.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    //Put a construct from under this card into play, or move a construct in play to another play area.
                    
                    var viableConstructs = base.FindCardsWhere((Card c) => c.IsInPlay && c.IsConstruct).ToList();
                    // viableConstructs is built once above, so the second option works from that
                    // snapshot and is disabled when it is empty.
                    var options = new List<Function>();
                    options.Add(new Function(this.DecisionMaker, "Move a construct from under this character card", SelectionType.PutIntoPlay,
                        () => this.IncapConstructFromUnderCardResponse(), CharacterCard.UnderLocation.HasCards));
                    options.Add(new Function(this.DecisionMaker, "Move a construct in play", SelectionType.MoveCard, 
                        () => this.IncapConstructFromAnotherPlayAreaResponse(viableConstructs), viableConstructs.Count() > 0));

                    // The message is shown when neither option is available.
                    IEnumerator coroutine = base.SelectAndPerformFunction(this.DecisionMaker, options, false, null, null, "There are no more constructs to move.");
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }

                    yield break;

                case 1:
                    {
                        //A construct deals 1 Energy damage to a target.
                        var storedResults = new List<SelectCardDecision>();
                        // The chosen construct becomes the damage source for
                        // SelectTargetAndDealDamage below. If nothing is selected, no damage is
                        // dealt.
                        coroutine = base.SelectCard(base.DecisionMaker, SelectionType.CardToDealDamage, new LinqCardCriteria((Card c) => c.IsInPlay && c.IsConstruct, "construct", true, false, null, null),
                            storedResults, false, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        SelectCardDecision selected = storedResults.FirstOrDefault();
                        if (selected != null && selected.SelectedCard != null)
                        {
                            coroutine = base.SelectTargetAndDealDamage(selected.SelectedCard, 1, DamageType.Energy, false, false, null, null, null, false, false, null, null, false, null, null);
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
                    yield break;
                case 2:
                    //All constructs gain 1 HP.                   
                    coroutine = base.GainHP(DecisionMaker, c => c.IsInPlay && c.IsConstruct, 1);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    yield break;
            }
            yield break;
        }
    }
}
