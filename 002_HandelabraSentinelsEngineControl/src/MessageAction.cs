/*
 * Sends a text message, with its priority and related cards, to the game controller's message
 * event. StatusEffectMessageAction adds the status effect and whether it is being added or
 * removed, and uses the effect's ToString as the text. The passed cards are copied into a private
 * list at construction, so later changes to the caller's sequence do not reach it. When
 * ShowCardSource is set, the source card is appended to that list at run time.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller
{
    public class MessageAction : GameAction
    {
        private List<Card> _associatedCards;
        public IEnumerable<Card> AssociatedCards { get { return _associatedCards; } }
        /// <summary>
        /// False for an empty list. The constructor always creates the list, so it is not null
        /// afterwards.
        /// </summary>
        public bool HasAssociatedCards { get { return AssociatedCards != null && AssociatedCards.Count() > 0; } }
        public bool ShowCardSource { get; set; }
        public string Message { get; set; }
        public Priority Priority { get; set; }

        public MessageAction(GameController gameController, string message , Priority priority, IEnumerable<Card> associatedCards, bool showCardSource)
            : base(gameController)
        {
            Message = message;
            Priority = priority;
            if (associatedCards != null)
            {
                _associatedCards = associatedCards.ToList();
            }
            else
            {
                _associatedCards = new List<Card>();
            }
            ShowCardSource = showCardSource;
        }

        public MessageAction(CardSource cardSource, string message, Priority priority, IEnumerable<Card> associatedCards, bool showCardSource)
            : this(cardSource.GameController, message, priority, associatedCards, showCardSource)
        {
            // Set after the chained constructor runs, because that constructor takes only the game
            // controller.
            this.CardSource = cardSource;
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Done at run time rather than in the constructor, because the card-source constructor
            // assigns CardSource only after the chained call returns.
            if (ShowCardSource && CardSource != null && CardSource.Card != null)
            {
                _associatedCards.Add(CardSource.Card);
            }
            IEnumerator makeDecisionE = GameController.SendMessageEvent(this);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(makeDecisionE);
            }
            else
            {
                GameController.ExhaustCoroutine(makeDecisionE);
                yield return null;
            }
        }
    }

    public class StatusEffectMessageAction : MessageAction
    {
        public enum StatusEffectState
        {
            Adding,
            Removing
        }

        public StatusEffect StatusEffect { get; set; }
        public StatusEffectState State { get; set; }

        public StatusEffectMessageAction(GameController gameController, StatusEffect effect, StatusEffectState state, Priority priority, IEnumerable<Card> associatedCards, bool showCardSource)
            : base(gameController, effect.ToString(), priority, associatedCards, showCardSource)
        {
            StatusEffect = effect;
            State = state;
        }

        public StatusEffectMessageAction(CardSource cardSource, StatusEffect effect, StatusEffectState state, Priority priority, IEnumerable<Card> associatedCards, bool showCardSource)
            : this(cardSource.GameController, effect, state, priority, associatedCards, showCardSource)
        {
            this.CardSource = cardSource;
        }
    }
}
