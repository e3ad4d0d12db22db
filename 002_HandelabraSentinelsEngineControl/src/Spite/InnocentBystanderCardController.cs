/*
 * Victim card that acts at the start of each hero turn whose hero is neither incapacitated nor out
 * of the game. It asks that hero to discard H - 2 cards and moves itself under the Safe House once
 * that many were discarded. The inherited when-destroyed trigger stays active through
 * base.AddTriggers. A hero holding fewer cards than required is not asked at all and gets a
 * message instead.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
    //~Innocent Bystander at start of each hero turn, that hero discards H - 2 cards, if they do then move Innocent Bystander under Safe House.
    public class InnocentBystanderCardController : VictimCardController
	{
		public InnocentBystanderCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

        public override IEnumerator Play()
        {
            yield break;
        }

        public override void AddTriggers()
        {
            base.AddTriggers();
            // The last argument is an extra condition on the phase change, so incapacitated or
            // out-of-game heroes are filtered out before the response runs.
            AddStartOfTurnTrigger((TurnTaker tt) => tt.IsHero, (PhaseChangeAction p) => this.DiscardToSaveVictimResponse(p), new[] { TriggerType.DiscardCard, TriggerType.MoveCard }, (PhaseChangeAction p) => !p.ToPhase.TurnTaker.ToHero().IsIncapacitatedOrOutOfGame);
        }

        private IEnumerator DiscardToSaveVictimResponse(PhaseChangeAction phaseChange)
        {
            if(phaseChange.ToPhase.TurnTaker.IsHero)
            {
                HeroTurnTakerController hero = GameController.FindHeroTurnTakerController(phaseChange.ToPhase.TurnTaker.ToHero());
                // With H = 5 the hero must discard 3 cards; with H = 4, 2 cards.
                int amountToDiscard = H - 2;
                // The hand size is checked before any discard, so a hero who cannot meet the full
                // amount keeps every card.
                if (hero.NumberOfCardsInHand >= amountToDiscard)
                {
                    List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
                    // storedResults gathers the discard actions so the number actually discarded
                    // can be checked afterwards.
                    IEnumerator coroutine = SelectAndDiscardCards(hero, amountToDiscard, true, storedResults: storedResults);

                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                    }

                    // The card moves only when the full H - 2 were discarded. Discarding 1 of the
                    // 2 cards required at H = 4 leaves it in play.
                    if (DidDiscardCards(storedResults, H - 2))
                    {
                        //put Innocent Bystander under Safe House
                        coroutine = PutThisCardUnderSafeHouse();

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                        }
                    }

                }
                else
                {
                    // Sent instead of prompting, naming the hero and this card's title.
                    IEnumerator coroutine = SendMessage(hero.Name + " does not have enough cards in their hand to discard for " + Card.Title + ".", Priority.Low);

                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                    }
                }                
            }
            yield break;
        }
    }
}
