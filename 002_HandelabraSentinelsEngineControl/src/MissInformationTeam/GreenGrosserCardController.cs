/*
 * At the end of its owner's turn, the card deals the hero with the most ongoing cards in play 1
 * energy and then 1 fire damage. While the hero with the given identifier is active, a second
 * end-of-turn response also deals 1 fire damage to every hero target. The first response finds the
 * hero, settles which of its character cards is hit, and then passes both damage actions to one
 * multi-instance call. The constructor shows players the same "most ongoing cards" lookup.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MissInformationTeam
{
    public class GreenGrosserCardController : CardController
    {
        public GreenGrosserCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Uses the same ongoing-card criteria as the search in EndOfTurnDamageResponse, so the
            // hero shown is the one the response looks for.
            SpecialStringMaker.ShowHeroWithMostCards(false, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing", true, false, null, null));
        }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, EndOfTurnDamageResponse, TriggerType.DealDamage);
            // This is a separate trigger, so both responses run at the end of this turn when that
            // hero is in the game; the identifier check is made each time the trigger is tested.
            this.AddEndOfTurnTrigger((TurnTaker tt) => IsHeroActiveInThisGame("GuiseCharacter") && tt == TurnTaker, EndOfTurnGuiseResponse, TriggerType.DealDamage);
        }

        private IEnumerator EndOfTurnDamageResponse(PhaseChangeAction p)
        {
            // Nothing happens in this response unless this check returns null.
            if (GameController.CanDealDamage(Card, true) == null)
            {
                List<TurnTaker> storedResults = new List<TurnTaker>();
                // Exactly one hero is chosen (minimum 1, maximum 1), and the result is stored in
                // storedResults.
                yield return base.GameController.StartCoroutine(FindHeroWithMostCardsInPlay(storedResults, 1, 1, null, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing", true, false, null, null), false, SelectionType.MostOngoingCardsInPlay));

                if (storedResults.FirstOrDefault() != null)
                {
                    List<DealDamageAction> damages = new List<DealDamageAction>();
                    damages.Add(new DealDamageAction(base.GetCardSource(), new DamageSource(base.GameController, base.Card), null, 1, DamageType.Energy));
                    damages.Add(new DealDamageAction(base.GetCardSource(), new DamageSource(base.GameController, base.Card), null, 1, DamageType.Fire));
                    Card targetCard = null;
                    // A hero with several character cards chooses which one is hit, and that
                    // hero's own controller makes the choice.
                    if (storedResults.FirstOrDefault().HasMultipleCharacterCards)
                    {
                        List<SelectCardDecision> storedSelection = new List<SelectCardDecision>();
                        yield return base.GameController.StartCoroutine(SelectCard(FindHeroTurnTakerController(storedResults.FirstOrDefault().ToHero()), SelectionType.CharacterCard, storedResults.FirstOrDefault().CharacterCards, storedSelection));
                        SelectCardDecision selection = storedSelection.FirstOrDefault();
                        if (selection != null)
                        {
                            targetCard = selection.SelectedCard;
                        }
                    }
                    else
                    {
                        targetCard = storedResults.FirstOrDefault().CharacterCard;
                    }

                    if (targetCard != null)
                    {
                        // Both instances go to the single chosen card, because the lambda matches
                        // only targetCard. If no selection was made, targetCard stays null and no
                        // damage is dealt.
                        yield return base.GameController.StartCoroutine(DealMultipleInstancesOfDamage(damages, (Card c) => c == targetCard, null, null, null));
                    }
                }
            }
        }

        private IEnumerator EndOfTurnGuiseResponse(PhaseChangeAction p)
        {
            yield return base.GameController.StartCoroutine(DealDamage(Card, (Card c) => c.IsHero, 1, DamageType.Fire, false, false));
        }
    }
}
