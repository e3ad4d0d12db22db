using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.ErmineTeam
{
    public class CalypsoCardController : CardController
    {
        public CalypsoCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The fire reduction applies to all fire damage, dealt by heroes or villains alike, while
        /// Ra is active.
        /// </summary>
        override public void AddTriggers()
        {
            // At the end of your turn, return a hero ongoing card to the top of its deck.
            AddEndOfTurnTrigger(tt => tt == TurnTaker,
                (p) => SelectAndReturnCardsToTopOfDeck(DecisionMaker, 1, new LinqCardCriteria((c) => c.IsHero && c.IsOngoing, "hero ongoing", true)),
                TriggerType.MoveCard);

            // While Ra is in the game, reduce fire damage by 1
            AddReduceDamageTrigger(dd => IsHeroActiveInThisGame("RaCharacter") && dd.DamageType == DamageType.Fire, 1);
        }
    }
}
