using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// Represents a game action that changes maximum HP
    /// </summary>
    public class ChangeMaximumHPAction : GameAction
    {
        /// <summary>
        /// Creates a game action that changes maximum HP
        /// </summary>
        public ChangeMaximumHPAction(GameController gameController, Card card, int amount, bool alsoSetHP) : base(gameController)
        {
            // Amount is the new maximum, not a change by that much.
            Card = card;
            Amount = amount;
            AlsoSetHP = alsoSetHP;
        }

        /// <summary>
        /// Takes the game controller from the card source and records the source for the action.
        /// </summary>
        public ChangeMaximumHPAction(CardSource cardSource, Card card, int amount, bool alsoSetHP) : this(cardSource.GameController, card, amount, alsoSetHP)
        {
            CardSource = cardSource;
        }

        public bool AlsoSetHP { get; private set; }

        /// <summary>
        /// The new maximum HP of the card.
        /// </summary>
        public int Amount { get; private set; }
        /// <summary>
        /// The card to change the maximum HP of
        /// </summary>
        public Card Card { get; private set; }

        public override string ToString()
        {
            return string.Format("[ChangeMaximumHPAction: Card={0}, Amount={1}, AlsoSetHP={2}]", Card, Amount, AlsoSetHP);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // AlsoSetHP decides whether current HP is set along with the maximum.
            Card.SetMaximumHP(Amount, AlsoSetHP);

            // The message calls this a restore even when the maximum is lowered; Amount is the new
            // maximum, not a difference.
            Log.Debug(LogName.Action, string.Format("{0} restored the HP of {1} to {2} HP.", SourceString, Card.Title, Amount));

            yield return null;
        }
    }
}
