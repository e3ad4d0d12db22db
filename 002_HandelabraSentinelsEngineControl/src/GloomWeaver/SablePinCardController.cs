using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    public class SablePinCardController : CardController
    {
        public SablePinCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> destination, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            //"Play this card next to a hero"

            //Identify a hero
            List<Card> storedResults = new List<Card>();
            IEnumerator coroutine;
            // The hero target with the most cards in play is chosen as the host.
            coroutine = FindHeroTargetWithMostCardsInPlay(storedResults, SelectionType.MoveCardNextToCard);

            if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); }
            else { GameController.ExhaustCoroutine(coroutine); yield return null; }

            // With no hero found or no destination list, no play location is added.
            if (storedResults.Count() > 0 && destination != null)
            {
                destination.Add(new MoveCardDestination(storedResults.First().NextToLocation)); //next to that hero
            }
        }

        public override void AddTriggers()
        {
            // The owner is read when the triggers are registered, so the trigger follows the play
            // area this card was in at that moment.
            TurnTaker tt = this.Card.Location.OwnerTurnTaker;
            //"At the end of the turn of the hero whose play area this card is in, select a non-character card owned by that hero"
            base.AddEndOfTurnTrigger((TurnTaker c) => c == tt, SelectAndDestroyCardResponse, TriggerType.DestroyCard, null);
        }

        private IEnumerator SelectAndDestroyCardResponse(PhaseChangeAction phaseChange)
        {
            //if this card is in a hero's play area
            TurnTaker tt = this.Card.Location.OwnerTurnTaker;
            if (tt.IsHero)
            {
                HeroTurnTakerController httc = GameController.FindHeroTurnTakerController(tt.ToHero());

                bool dealDamage = true;

                //if the hero with the play area has any destroyable cards
                if (httc.HeroTurnTaker.HasDestroyableCards)
                {
                    //  Destroy a non-character card owned by the hero whose play area this card is in.
                    List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
                    IEnumerator coroutine;
                    // Only non-character cards owned by that hero may be chosen; declining to
                    // destroy one leads to damage instead.
                    coroutine = SelectAndDestroyCard(httc, new LinqCardCriteria((Card c) => c.Owner == httc.TurnTaker && c.IsCharacter is false, "owned by " + httc.Name, false, true), true, storedResults);

                    if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); }
                    else { GameController.ExhaustCoroutine(coroutine); yield return null; }

                    //If a card was destroyed
                    if (DidDestroyCard(storedResults))
                    {
                        //deal no damage
                        dealDamage = false;
                    }
                }

                //If no card was destroyed
                if (dealDamage)
                {
                    //Deal the card this card is next to {H} psychic damage.
                    IEnumerator coroutine;
                    // The damage goes to the card this pin sits next to, H psychic from the
                    // villain character.
                    coroutine = DealDamage(this.CharacterCard, this.Card.Location.OwnerCard, this.H, DamageType.Psychic);

                    if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); }
                    else { GameController.ExhaustCoroutine(coroutine); yield return null; }
                }
            }
        }
    }
}
