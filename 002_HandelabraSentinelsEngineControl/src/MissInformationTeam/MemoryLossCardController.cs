/*
 * When played, this deck's character deals each hero character 2 psychic damage. Then every player
 * who is not incapacitated or out of the game chooses between discarding a card and destroying one
 * of their own ongoing cards, and each option is offered only when that player can carry it out.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MissInformationTeam
{
    public class MemoryLossCardController : CardController
    {
        public MemoryLossCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The damage comes from this deck's character card, not from this card.
            yield return base.GameController.StartCoroutine(base.DealDamage(CharacterCard, (Card c) => c.IsHeroCharacterCard, 2, DamageType.Psychic));
            
            // The options are built per player, so both refer to that player's hand and cards; the
            // second is available only when at least one ongoing card they own is in play.
            System.Func< HeroTurnTakerController, IEnumerable<Function> > functions = (HeroTurnTakerController httc) =>
            new Function[]
            {
                new Function(httc, "Discard a card", SelectionType.DiscardCard, () => SelectAndDiscardCard(httc), httc.HasCardsInHand),
                new Function(httc, "Destroy one of your ongoing cards", SelectionType.DestroyCard, () => SelectAndDestroyCard(httc, new LinqCardCriteria((Card c) => c.Owner == httc.TurnTaker && c.IsOngoing, "ongoing" + httc.TurnTaker.Name, false, false), false, null), base.FindCardsWhere((Card c) => c.IsInPlay && c.Owner == httc.TurnTaker && c.IsOngoing).Count() > 0, null)
            };

            yield return base.GameController.StartCoroutine(EachPlayerSelectsFunction((HeroTurnTakerController httc) => !httc.IsIncapacitatedOrOutOfGame, functions));
        }
    }
}
