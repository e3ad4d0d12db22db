using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.Setback
{
    /// <summary>
    /// Base card for the deck's cards that use the Unlucky Pool on Setback's character card.
    /// </summary>
    public class SetbackCardController : CardController
    {
        public SetbackCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Gets the Unlucky Pool on Setback's character card.
        /// </summary>
        public TokenPool UnluckyPool
        {
            get
            {
                return this.CharacterCard.FindTokenPool(TokenPool.UnluckyPoolIdentifier);
            }
        }

        /// <summary>
        /// Tells the players that only the given number of tokens came out of the Unlucky Pool, and
        /// what follows from it.
        /// </summary>
        protected IEnumerator SendMessageAboutInsufficientTokens(int tokensRemoved, string consequence)
        {
            return SendMessage(this.TurnTaker.Name + " removed only " + tokensRemoved + " " + tokensRemoved.ToString_SingularOrPlural("token", "tokens") + " from " + this.UnluckyPool.Name + ", so " + consequence);
        }
    }
}
