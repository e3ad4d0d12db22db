/*
 * Shuffles the cards of one location and logs it with the owner's name and the location's friendly
 * name. The shuffle itself is done by Location.ShuffleCards; this action wraps that call so it
 * runs as a game action.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class ShuffleCardsAction : GameAction
    {
        public ShuffleCardsAction(GameController gameController, Location location) : base(gameController)
        {
            Location = location;
        }

        public ShuffleCardsAction(CardSource cardSource, Location location)
            : this(cardSource.GameController, location)
        {
            this.CardSource = cardSource;
        }

        public Location Location { get; private set; }

        public override string ToString()
        {
            // The field labeled Player shows the location's owner name.
            return string.Format("[ShuffleCards: Source={0}, Player={1}]", SourceString, Location.OwnerName);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            Location.ShuffleCards();
            Log.Debug(LogName.Game, $"{Location.OwnerName} shuffles their {Location.GetFriendlyName()}.");
            yield return null;
        }
    }
}
