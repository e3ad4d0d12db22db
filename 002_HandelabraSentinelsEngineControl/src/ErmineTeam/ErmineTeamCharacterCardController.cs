/*
 * Drives the villain team character card's triggers, with the set chosen by which side is face up.
 * Face up, an end-of-turn response reveals the top deck card, plays it if it is a one-shot, and
 * otherwise trashes it and deals 2 melee damage to the hero target ranked second lowest HP. In
 * advanced mode a start-of-turn response also destroys a hero ongoing and then an equipment card.
 * Flipped, the only trigger is a start-of-turn message followed by discarding the top 2 cards of
 * each hero deck.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.ErmineTeam
{
    public class ErmineTeamCharacterCardController : VillainTeamCharacterCardController
    {
        public ErmineTeamCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Displays the same second-lowest hero target that the reveal response damages, so
            // players can see who will be hit.
            SpecialStringMaker.ShowHeroTargetWithLowestHP(2);
        }

        /// <summary>
        /// The set of triggers registered depends on Card.IsFlipped at the moment this runs, and
        /// each one is wrapped in AddSideTrigger.
        /// </summary>
        public override void AddSideTriggers()
        {
            if (!Card.IsFlipped)
            {
                // At the end of your turn, reveal the top card of your deck. 
                AddSideTrigger(AddEndOfTurnTrigger(tt => tt == TurnTaker,
                    RevealCardsAndDoStuffResponse,
                    new TriggerType[] { TriggerType.RevealCard, TriggerType.PutIntoPlay, TriggerType.DealDamage }));

                // Advanced - At the start of your turn, destroy 1 hero ongoing and 1 equipment.
                if (TurnTaker.IsAdvanced)
                {
                    // Registered only when both the front side is up and the game is advanced, so
                    // a flipped card never gets the destroy response.
                    AddSideTrigger(AddStartOfTurnTrigger(tt => tt == TurnTaker,
                        DestroyCardsResponse,
                        TriggerType.DestroyCard));
                }
            }
            else
            {
                // At the start of your turn, discard the top 2 cards of each hero deck.
                AddSideTrigger(AddStartOfTurnTrigger(tt => tt == TurnTaker,
                    IncapacitatedResponse,
                    TriggerType.DiscardCard));
            }
        }

        /// <summary>
        /// Runs two separate selections in a fixed order: the equipment choice only starts after
        /// the ongoing destruction has fully resolved.
        /// </summary>
        private IEnumerator DestroyCardsResponse(PhaseChangeAction p)
        {
            IEnumerator destroyCoroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((c) => c.IsHero && c.IsOngoing, "hero ongoing", true));
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroyCoroutine);
            }
            else
            {
                // ExhaustCoroutine drives the inner coroutine to completion before the single
                // yield, so the next step sees its effects without Unity scheduling.
                this.GameController.ExhaustCoroutine(destroyCoroutine);
                yield return null;
            }

            // Reuses the variable for the second selection; the first coroutine has already
            // finished by this point on either branch.
            destroyCoroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((c) => IsEquipment(c), "equipment", true));
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroyCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(destroyCoroutine);
                yield return null;
            }
        }
        
        private IEnumerator RevealCardsAndDoStuffResponse(PhaseChangeAction p)
        {
            // RevealCards fills this list, which is why the reveal must finish before
            // GetRevealedCard reads it.
            List<Card> storedResults = new List<Card>();
            IEnumerator coroutine = RevealCards(TurnTaker.Deck, 1, storedResults, false);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // When GetRevealedCard gives null, the response ends with no play, no trash and no
            // damage.
            Card revealedCard = GetRevealedCard(storedResults);
            if (revealedCard != null)
            {
                // One-shot: The villain activates that card.
                if (revealedCard.IsOneShot)
                {
                    // A one-shot is played directly and is neither trashed nor followed by the
                    // damage step.
                    coroutine = PlayCard(revealedCard);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
                else
                {
                    // Otherwise: Put it into the trash and deal 2 melee damage to the hero target with the second lowest hp.
                    coroutine = MoveCard(revealedCard, TurnTaker.Trash);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }

                    // Rank 2 counted from the lowest HP among hero targets, with the character
                    // card as source; for example, with hero targets at 5, 8 and 12 HP, the 8 HP
                    // target takes 2 melee damage.
                    coroutine = DealDamageToLowestHP(CharacterCard, 2, c => c.IsHero, 2, DamageType.Melee);
                    if (UseUnityCoroutines)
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
        }

        /// <summary>
        /// The message is sent before the discards on both branches, so players see the
        /// announcement first.
        /// </summary>
        private IEnumerator IncapacitatedResponse(PhaseChangeAction p)
        {
            IEnumerator messageCoroutine = SendMessage("Ermine discards the top 2 cards of each hero deck.");
            // The criteria admits only hero turn takers, and 2 cards come off each one's deck.
            IEnumerator discardCoroutine = DiscardTopCards(DecisionMaker, new LinqTurnTakerCriteria(tt => tt.IsHero), tt => tt.Deck, 2, null, null, null, null, TurnTaker);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(messageCoroutine);
                yield return this.GameController.StartCoroutine(discardCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(messageCoroutine);
                this.GameController.ExhaustCoroutine(discardCoroutine);
                yield return null;
            }
        }
    }
}
