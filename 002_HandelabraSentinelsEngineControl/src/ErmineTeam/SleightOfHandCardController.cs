/*
 * One-shot in two steps. Each hero player moves one card from their hand onto their own deck. Then
 * the villain character card deals 1 projectile damage to each hero target.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.ErmineTeam
{
    public class SleightOfHandCardController : CardController
    {
        public SleightOfHandCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Source and destination are both built from the same HeroTurnTaker, so a card leaves
            // a player's hand only for that player's deck; the counts of 1 limit each player to
            // one card.
            IEnumerator coroutine = EachPlayerMovesCards(new int?(1), 1, SelectionType.MoveCardOnDeck, 
                new LinqCardCriteria(delegate(Card c)
                {
                    // Every card in hand qualifies; the string is only the description used in the
                    // selection.
                    return true;
                }, "cards in hand"),
                (HeroTurnTaker htt) => htt.Hand,
                (HeroTurnTaker htt) => new MoveCardDestination[]
                {
                    new MoveCardDestination(htt.Deck)
                },
                new int?(1));
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Then, this villain deals each hero target 1 projectile damage.
            coroutine = DealDamage(CharacterCard, (c) => c.IsHero, 1, DamageType.Projectile);
            // The c.IsHero criteria sends 1 damage to each hero target, and only after all
            // hand-to-deck moves have resolved.
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
