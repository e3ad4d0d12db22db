/*
 * Villain card with two triggers. The first time each turn a villain card enters play that is not
 * fowl and is not this card, it plays the top card of the villain deck. At the start of its
 * owner's turn, the villain character card gains 2 HP.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheMatriarch
{
    public class MaskOfTheMatriarchCardController : CardController
    {
        public MaskOfTheMatriarchCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The first-time check applies the filter inside IsFirstTimeCardPlayedThisTurn, so
            // non-matching cards do not use up the once-per-turn play.
            AddTrigger<CardEntersPlayAction>((CardEntersPlayAction p) => this.IsFirstTimeCardPlayedThisTurn(p.CardEnteringPlay, (Card c) => c.IsVillain && !c.IsFowl && c != this.Card, TriggerTiming.After), (CardEntersPlayAction p) => this.PlayTheTopCardOfTheVillainDeckWithMessageResponse(p), TriggerType.PlayCard, TriggerTiming.After);
            base.AddStartOfTurnTrigger((TurnTaker tt) => (tt == base.TurnTaker), (PhaseChangeAction p) => base.GainHP(base.CharacterCard, 2), TriggerType.GainHP);
        }
    }
}
