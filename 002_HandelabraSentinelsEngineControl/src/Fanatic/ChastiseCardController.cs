using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    /// <summary>
    /// Attaches to a non-hero, non-character target and suppresses it. Fanatic must pay 2 psychic
    /// damage each turn to keep it.
    /// </summary>
    public class ChastiseCardController : CardController
    {
        public ChastiseCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Model.Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            // "Play this card next to a non-hero non-character target."
            IEnumerator moveE = base.SelectCardThisCardWillMoveNextTo(new LinqCardCriteria((Card c) => c.IsTarget && !c.IsCharacter && !c.IsHero, "non-hero non-character targets", false), storedResults, isPutIntoPlay, decisionSources);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(moveE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(moveE);
                yield return null;
            }
            yield break;
        }

        public override void AddTriggers()
        {
            // "The card this card is next to is immune to damage."
            this.AddImmuneToDamageTrigger((DealDamageAction dealDamage) => this.IsThisCardNextToCard(dealDamage.Target));
            // "The card this card is next to cannot deal damage."
            this.AddCannotDealDamageTrigger((Card card) => this.IsThisCardNextToCard(card));
            // "At the start of your turn, Fanatic deals himself 2 psychic damage or this card is destroyed."
            AddStartOfTurnTrigger((TurnTaker tt) => GetCardThisCardIsNextTo() != null && tt == TurnTaker, (PhaseChangeAction p) => this.DealDamageOrDestroyThisCardResponse(p, this.CharacterCard, this.CharacterCard, 2, DamageType.Psychic, false), new TriggerType[] { TriggerType.DealDamage, TriggerType.DestroyCard }, null);
            // "If the card this card is next to leaves play, destroy this card."
            this.AddIfTheCardThatThisCardIsNextToLeavesPlayDestroyThisCardTrigger(null);
        }
    }
}
