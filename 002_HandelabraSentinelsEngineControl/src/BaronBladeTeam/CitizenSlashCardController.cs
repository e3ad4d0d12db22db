/*
 * At the end of its owner's turn, this card deals 2 psychic damage to a hero target chosen by HP
 * rank. A second trigger makes damage from this card irreducible while the hero
 * "ExpatrietteCharacter" is active in the game.
 */
using System;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class CitizenSlashCardController : CardController
    {
        public CitizenSlashCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The helper text is given the same rank of 2 that is passed to DealDamageToHighestHP
            // below, so it names the target the trigger will hit.
            this.SpecialStringMaker.ShowHeroTargetWithHighestHP(2, 1);
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger(
                (TurnTaker tt) => tt == TurnTaker,
                delegate(PhaseChangeAction p)
                {
                    // This card is the damage source. The first 2 is the HP rank and the second 2
                    // is the amount, matching the helper text's (2, 1).
                    return base.DealDamageToHighestHP(
                        Card, 
                        2, 
                        new System.Func<Card, bool>((Card c) => c.IsHero),
                        2, 
                        DamageType.Psychic);
                },
                TriggerType.DealDamage
            );
            
            // While {Expatriette} is in play, damage dealt by this card is irreducible.
            AddMakeDamageIrreducibleTrigger(dd => IsHeroActiveInThisGame("ExpatrietteCharacter") && dd.DamageSource.IsSameCard(Card));
        }
    }
}
