/*
 * While the card is in play, hero turn takers cannot use powers, and at the end of each active
 * hero's turn that player may play a card from hand. At the start of its owner's next turn, the
 * owner destroys one hero ongoing or equipment card in play, and then the card destroys itself.
 */
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.MissInformationTeam
{
    public class TwistedRealityCardController : CardController
    {
        public TwistedRealityCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            CannotUsePowers((TurnTakerController ttc) => ttc.IsHero);
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt.IsHero && !tt.IsIncapacitatedOrOutOfGame, EndOfTurnPlayResponse, TriggerType.DestroyCard);
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, StartOfturnDestroyResponse, TriggerType.DestroyCard);
        }

        private IEnumerator EndOfTurnPlayResponse(PhaseChangeAction p)
        {
            // The player comes from the phase being left, so it is the hero whose turn is ending.
            yield return base.GameController.StartCoroutine(SelectAndPlayCardFromHand(FindHeroTurnTakerController(p.FromPhase.TurnTaker as HeroTurnTaker)));
        }

        private IEnumerator StartOfturnDestroyResponse(PhaseChangeAction p)
        {
            yield return this.GameController.StartCoroutine(SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsInPlay && c.IsHero && (c.IsOngoing || IsEquipment(c)), "hero ongoing or equipment", true, false), false));
            // The card destroys itself right after the selection whether or not anything matched,
            // so it stays only until its owner's next turn.
            yield return this.GameController.StartCoroutine(DestroyCard(Card));
        }
    }
}
