using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class RelicSpiritCardController : CardController
    {
        //==============================================================
        // At the end of the villain turn, Relics gain 1 HP.
        // The first time this card is destroyed each turn, 
        // play Relics from the trash.
        //==============================================================

        private const string FirstTimeDestroyed = "FirstTimeDestroyedThisTurn";

        public RelicSpiritCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            //Display the number of Relics in the trash.
            this.SpecialStringMaker.ShowNumberOfCardsAtLocation(base.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsRelic, "relic"));
            //Show if the Relic Spirit has not already been destroyed this turn.
            this.SpecialStringMaker.ShowIfElseSpecialString(() => HasBeenSetToTrueThisTurn(FirstTimeDestroyed, (cp => cp.Card.Identifier == this.Card.Identifier)), 
                () => $"A {this.Card.Title} has already been destroyed this turn.", 
                () => $"A {this.Card.Title} has not yet been destroyed this turn.")
                .Condition = () => this.Card.IsInPlayAndHasGameText;
        }

        public override void AddTriggers()
        {
            //At the end of the villain turn, Relics gain 1 HP.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker,
                (PhaseChangeAction p) => this.GainHP(this.DecisionMaker, (Card c) => c.IsRelic, 1), TriggerType.GainHP); 

            //The first time each turn this is destroyed, play Relics from the trash.
            AddAfterDestroyedAction(MoveRelicsResponse);
        }

        private IEnumerator MoveRelicsResponse(GameAction action)
        {
            // Copies share the flag, so once any copy is destroyed this turn, later copies play
            // nothing.
            if (!HasBeenSetToTrueThisTurn(FirstTimeDestroyed, (cp => cp.Card.Identifier == this.Card.Identifier)))
            {
                // Set before playing relics so that a nested destruction during the plays does not
                // fire a second time.
                SetCardPropertyToTrueIfRealAction(FirstTimeDestroyed);

                // Play Relics from the trash
                IEnumerator e = PlayCardsFromLocation(TurnTaker.Trash, new LinqCardCriteria((c) => c.IsRelic, "relic"), true, true, H - 1);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(e);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(e);
                }
            }
        }
    }
}
