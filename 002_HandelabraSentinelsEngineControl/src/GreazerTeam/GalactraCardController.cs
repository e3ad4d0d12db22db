/*
 * At the end of its owner's turn, this card deals 2 energy damage to the hero target with the
 * lowest HP. While the hero identified as "CaptainCosmicCharacter" is active, it also deals 2
 * energy damage to every hero target that is not a hero character card.
 */
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GreazerTeam
{
    public class GalactraCardController : CardController
    {
        public GalactraCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);
            // This list is shown only under the same condition that enables the second damage
            // trigger.
            base.SpecialStringMaker.ShowListOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsTarget && c.IsHero && !c.IsCharacter, "non-character hero targets", false, false, null, null), null).Condition = () => this.IsHeroActiveInThisGame("CaptainCosmicCharacter");
        }
        public override void AddTriggers()
        {
            this.AddDealDamageAtEndOfTurnTrigger(base.TurnTaker, base.Card, (Card c) => c.IsHero, TargetType.LowestHP, 2, DamageType.Energy, false, false, 1, 1, null, null);
            // The two triggers are independent, so a non-character hero target that also has the
            // lowest HP is hit by both, taking 4 in all.
            this.AddDealDamageAtEndOfTurnTrigger(base.TurnTaker, base.Card, (Card c) => this.IsHeroActiveInThisGame("CaptainCosmicCharacter") && c.IsHero && !c.IsHeroCharacterCard, TargetType.All, 2, DamageType.Energy, false, false, 1, 1, null, null);
        }
    }
}
