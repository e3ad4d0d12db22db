/*
 * Card played next to a hero character target. While it stays there, the owner of that hero may
 * use one extra power during their turn. At the end of that owner's turn, the character card deals
 * the hero 2 radiant damage, or else this card is destroyed. Play also grants the extra power when
 * the card lands next to a card, which covers the moment the card enters.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class EmboldenCardController : CardController
    {
        public EmboldenCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // "The hero this card is next to may use an additional power during their turn."
            AddAdditionalPhaseActionTrigger((TurnTaker t) => this.GetCardThisCardIsNextTo() != null && t == this.GetCardThisCardIsNextTo().Owner, Phase.UsePower, 1);
            // "At the end of that hero's turn, Fanatic deals that hero 2 radiant damage or this card is destroyed."
            AddEndOfTurnTrigger((TurnTaker tt) => this.GetCardThisCardIsNextTo() != null && tt == this.GetCardThisCardIsNextTo().Owner, (PhaseChangeAction p) => this.DealDamageOrDestroyThisCardResponse(p, this.CharacterCard, this.GetCardThisCardIsNextTo(), 2, DamageType.Radiant, false), new TriggerType[] { TriggerType.DealDamage, TriggerType.DestroyCard });
        }

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Model.Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            // "Play this card next to a hero character."
            IEnumerator moveE = base.SelectCardThisCardWillMoveNextTo(new LinqCardCriteria((Card c) => c.IsTarget && c.IsHeroCharacterCard, "hero character"), storedResults, isPutIntoPlay, decisionSources);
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

        public override IEnumerator Play()
        {
            // Runs only when the card is actually next to a card. The power goes to
            // Card.Location.OwnerTurnTaker.
            if(Card.Location.IsNextToCard)
            {
                IEnumerator e = AddAdditionalPhaseActionPlay(Card.Location.OwnerTurnTaker, Phase.UsePower, 1);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(e);
                }
                else {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
