/*
 * Runs at the start of its owner's turn and makes each active hero player choose to discard 2
 * cards or destroy a card they own. Heroes who could not or did not choose take H - 1 infernal
 * damage from the villain character card. The choices are gathered by the engine into a list of
 * decisions. That list is then compared against the active heroes to find who is hit. A hero with
 * several character cards picks one of them to take the damage; any other hero is hit on their
 * single character card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    public class DrumOfDespairCardController : CardController    
    {
        public DrumOfDespairCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Fires only at the start of the turn of the turn taker that owns this card.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DiscardDestroyOrDealDamageCardResponse,
                new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard, TriggerType.DealDamage });
        }

        private IEnumerator DiscardDestroyOrDealDamageCardResponse(PhaseChangeAction phaseChange)
        {
            //At the start of your turn, each player chooses one; discard 2 cards, or destroy 1 card you own, or this card deals each hero target H - 1 Infernal damage.
            List<SelectFunctionDecision> storedResults = new List<SelectFunctionDecision>();

            // Builds the options for one hero. Discarding is offered only with at least 2 cards in
            // hand, and destroying only when the hero has destroyable cards.
            Func<HeroTurnTakerController, IEnumerable<Function>> functions = delegate (HeroTurnTakerController httc)
            {
                return new Function[]
                {
                    new Function(httc, "Discard 2 cards", SelectionType.DiscardCard, () => SelectAndDiscardCards(httc, 2), httc.HeroTurnTaker.Hand.Cards.Count() >= 2),
                    new Function(httc, "Destroy 1 card", SelectionType.DestroyCard, () => DestroyCard(httc), httc.HeroTurnTaker.HasDestroyableCards)
                };
            };
            
            //let each player choose a function
            IEnumerator selectActionE = base.EachPlayerSelectsFunction((HeroTurnTakerController h) => h.IsHero && !h.HeroTurnTaker.IsIncapacitatedOrOutOfGame, functions, 0, storedResults, (HeroTurnTakerController h) => h.Name + " has no cards for " + Card.Title + " to discard or destroy.", true);
            // Each player's choice must finish before the decisions are checked, so the selection
            // is fully run, either as a coroutine or to completion.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(selectActionE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selectActionE);

                yield return null;
            }

            // Damage happens if some active hero made no decision or a decision has no selected
            // function. For example, with 3 active heroes and 3 decisions of which one has no
            // selection, the branch runs and only that one hero is hit.
            if (storedResults.Count() < FindActiveHeroTurnTakerControllers().Count() || storedResults.Any(f => f.SelectedFunction == null))
            {
                //deal them H - 1 infernal damage
                IEnumerable<HeroTurnTakerController> httcs = FindActiveHeroTurnTakerControllers();
                // Removes every hero who picked a function, leaving those who made no decision or
                // a null selection.
                if (storedResults.Count() > 0)
                {
                    httcs = httcs.Except(storedResults.Where(d => d.SelectedFunction != null).Select(d => d.HeroTurnTakerController));
                }

                List<Card> targets = new List<Card>();
                foreach (HeroTurnTakerController httc in httcs)
                {
                    // With several character cards the player chooses which one takes the damage.
                    // The choice uses the same source, amount and type as the real hit.
                    if (httc.HasMultipleCharacterCards)
                    {
                        List<Card> chosenTargets = new List<Card>();

                        IEnumerator selectE = base.FindCharacterCardToTakeDamage(httc.TurnTaker, chosenTargets, CharacterCard, H - 1, DamageType.Infernal);

                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(selectE);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(selectE);

                            yield return null;
                        }

                        // Everyone's chosen cards are collected first so that all damage is dealt
                        // in one call afterwards.
                        targets.AddRange(chosenTargets);
                    }
                    else
                    {
                        targets.Add(httc.CharacterCard);
                    }
                }

                // One damage action hits every collected card. Damage is H - 1, so with 4 heroes
                // each takes 3 infernal.
                IEnumerator damage = DealDamage(CharacterCard, (Card c) => targets.Contains(c), H - 1, DamageType.Infernal);

                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(damage);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(damage);

                    yield return null;
                }
            }

        }

        /// <summary>
        /// Lets the hero destroy one card they own; their character cards are excluded from the
        /// choice.
        /// </summary>
        private IEnumerator DestroyCard(HeroTurnTakerController httc)
        {
            IEnumerator destroyE = SelectAndDestroyCard(httc, new LinqCardCriteria((Card c) => c.Owner == httc.HeroTurnTaker && !c.IsCharacter, "owned by " + httc.Name));

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(destroyE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(destroyE);

                yield return null;
            }

            // This final yield adds one more step after the destroy has finished.
            yield return null;
        }
    }
}
