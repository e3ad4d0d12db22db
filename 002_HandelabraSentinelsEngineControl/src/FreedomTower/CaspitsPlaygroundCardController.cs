/*
 * Makes every hero Ongoing card also count as having the "equipment" keyword. It does this by
 * answering the engine's keyword queries for such cards itself instead of deferring to the card's
 * own keywords.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.FreedomTower
{
    public class CaspitsPlaygroundCardController : CardController
    {

        #region Constructors	

        public CaspitsPlaygroundCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Registers this controller under the ModifiesKeywords list type, the kind that
            // matches the two keyword overrides below.
            this.AddThisCardControllerToList(CardControllerListType.ModifiesKeywords);
        }
        #endregion		

        #region Public Methods
        public override bool AskIfCardContainsKeyword(Card card, string keyword, bool evenIfUnderCard = false, bool evenIfFaceDown = false)
        {
            // Only the "equipment" query is answered directly for hero Ongoing cards. Other
            // keywords, and every card that is not both hero and Ongoing, fall through to the base
            // check. The string comparison is case-sensitive, so "Equipment" would not match here.
            if (card.IsHero && card.IsOngoing && keyword == "equipment")
                return true;
            else
                return base.AskIfCardContainsKeyword(card, keyword, evenIfUnderCard, evenIfFaceDown);
        }
        public override IEnumerable<string> AskForCardAdditionalKeywords(Card card)
        {
            // For hero Ongoing cards this returns a new list holding just "equipment" and does not
            // consult the base result.
            if (card.IsHero && card.IsOngoing)
                return new List<string> { "equipment" };
            else
                return base.AskForCardAdditionalKeywords(card);
        }
        #endregion		
    }
}
