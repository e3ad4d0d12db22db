/*
 * Records one hero giving another a high five. On success it logs the exchange and sets
 * DidReceiveHighFive, which callers can read afterwards. No other game state is touched.
 */
using System.Collections.Generic;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class GiveHighFiveAction : GameAction
    {
        public HeroTurnTakerController HighFiveGiver { get; private set; }

        public HeroTurnTakerController HighFiveReceiver { get; private set; }

        /// <summary>
        /// False until DoActionOnSuccess runs, so it stays false if the action never succeeds.
        /// </summary>
        public bool DidReceiveHighFive { get; private set; }

        public GiveHighFiveAction(GameController gameController, HeroTurnTakerController highFiveGiver, HeroTurnTakerController highFiveReceiver)
            : base(gameController)
        {
            HighFiveGiver = highFiveGiver;
            HighFiveReceiver = highFiveReceiver;
        }

        public GiveHighFiveAction(CardSource cardSource, HeroTurnTakerController highFiveGiver, HeroTurnTakerController highFiveReceiver)
            : this(cardSource.GameController, highFiveGiver, highFiveReceiver)
        {
            this.CardSource = cardSource;
        }

        public override string ToString()
        {
            // Reads HeroTurnTaker.Identifier on both controllers, so both controllers and their
            // hero turn takers must be non-null for this to format.
            return string.Format("[GiveHighFiveAction: Giver={0}, Receiver={1}, DidReceiveHighFive={2}]", HighFiveGiver.HeroTurnTaker.Identifier, HighFiveReceiver.HeroTurnTaker.Identifier, DidReceiveHighFive);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            Log.Debug(HighFiveGiver.Name + " gives " + HighFiveReceiver.Name + " a high five! " + "*SLAP!*");
            DidReceiveHighFive = true;
            yield return null;
        }
    }
}
