/*
 * At the end of its owner's turn, the card deals 2 melee damage to the hero target with the
 * highest HP. It then adds a status effect that raises damage from this card by 1 and expires when
 * the card moves out of play. Its damage is irreducible while any of the four named heroes is
 * active.
 */
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.MissInformationTeam
{
    public class HeartbreakerCardController : CardController
    {
        public HeartbreakerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, EndOfTurnDamageBoostResponse, TriggerType.DealDamage);
            // Applies only to damage whose source is this card; one active identifier from the
            // list is enough.
            this.AddMakeDamageIrreducibleTrigger((DealDamageAction dd) => (IsHeroActiveInThisGame("ExpatrietteCharacter") || IsHeroActiveInThisGame("SetbackCharacter") || IsHeroActiveInThisGame("NightMistCharacter") || IsHeroActiveInThisGame("MrFixerCharacter")) && dd.DamageSource.Card == Card);
        }

        private IEnumerator EndOfTurnDamageBoostResponse(PhaseChangeAction p)
        {
            yield return base.GameController.StartCoroutine(DealDamageToHighestHP(Card, 1,
                (Card c) => c.IsHero,
                2,
                DamageType.Melee));

            // A new effect is created on every run of this response, and each one is bound to this
            // card as its source.
            IncreaseDamageStatusEffect effect = new IncreaseDamageStatusEffect(1);
            effect.SourceCriteria.IsSpecificCard = Card;
            effect.CardMovedExpiryCriteria.Card = Card;
            effect.CardMovedExpiryCriteria.ToOutOfPlay = true;
            yield return base.GameController.StartCoroutine(base.AddStatusEffect(effect));
        }
    }
}
