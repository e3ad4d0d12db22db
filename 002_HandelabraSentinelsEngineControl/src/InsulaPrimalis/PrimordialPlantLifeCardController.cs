/*
 * When played, each player may destroy one of their ongoing cards, and then hero character cards
 * take toxic damage. They take 2 if their owner's player destroyed a card and 4 otherwise. The
 * end-of-turn trigger on its owner's turn destroys the card itself.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.InsulaPrimalis
{
    public class PrimordialPlantLifeCardController : CardController
    {
        public PrimordialPlantLifeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DestroyThisCardResponse, TriggerType.DestroyCard);
        }

        public override IEnumerator Play()
        {
            // Each player may destroy 1 of their ongoing cards. Heroes whose player did are dealt 2 toxic damage, the others 4.
            List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
            // The turn-taker criterion returns true for every turn taker. Each successful or
            // declined destruction is written into storedResults, which the damage step reads.
            IEnumerator actionE = EachPlayerDestroysTheirCards(new LinqTurnTakerCriteria((TurnTaker tt) => true, "heroes with ongoing cards in play"), new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing"), 1, 0, 0, storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(actionE);
            }
            else
            {
                GameController.ExhaustCoroutine(actionE);
                yield return null;
            }

            // twoDamage keeps only actions that succeeded and whose card has a hero controller. It
            // is a lazy query that is re-run each time the damage criteria test a card. For
            // example, if player A destroys an ongoing card and player B declines, A's character
            // cards take 2 and B's take 4.
            IEnumerable<HeroTurnTakerController> twoDamage =
                from d in storedResults
                where DidDestroyCard(d) && d.CardToDestroy.HeroTurnTakerController != null
                select d.CardToDestroy.HeroTurnTakerController;
            IEnumerator twoDamageCoroutine = DealDamage(Card, (Card card) => card.IsHeroCharacterCard && twoDamage.Select(t => t.TurnTaker).Contains(card.Owner), 2, DamageType.Toxic);
            IEnumerator fourDamageCoroutine = DealDamage(Card, (Card card) => card.IsHeroCharacterCard && !twoDamage.Select(t => t.TurnTaker).Contains(card.Owner), 4, DamageType.Toxic);
            // The 2-damage pass always runs before the 4-damage pass. Both coroutines are created
            // first, but their criteria only read storedResults when they run, and by then it is
            // complete.
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(twoDamageCoroutine);
                yield return GameController.StartCoroutine(fourDamageCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(twoDamageCoroutine);
                GameController.ExhaustCoroutine(fourDamageCoroutine);
                yield return null;
            }

            yield break;
        }
    }
}
