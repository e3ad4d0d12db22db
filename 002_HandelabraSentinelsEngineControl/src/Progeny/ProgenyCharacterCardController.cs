/*
 * Drives the two-sided villain character. The front side flips at the start of its turn if any
 * hero character has fewer than 10 HP, and deals 2 energy damage to hero targets at end of turn.
 * The back side flips back once every in-play hero character with HP has at least 10, and deals
 * H−1 radiant damage to the lowest-HP hero character. In advanced games, the back side also plays
 * the top villain card at end of turn, and the front side makes scions indestructible.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Linq.Expressions;

namespace Handelabra.Sentinels.Engine.Controller.Progeny
{
    public class ProgenyCharacterCardController : VillainCharacterCardController
    {
        public ProgenyCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Registering in this list makes the engine consult AskIfCardIsIndestructible below.
            this.AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
            this.SpecialStringMaker.ShowListOfCards(new LinqCardCriteria((Card c) => c.IsHeroCharacterCard && c.HitPoints < 10, "with fewer than 10 HP", false, true, "hero", "heroes"));
            // The lowest-HP display is only shown while the card is flipped, matching the back
            // side's end-of-turn target.
            this.SpecialStringMaker.ShowHeroCharacterCardWithLowestHP(1, 1).Condition = () => this.Card.IsFlipped;
        }

        public override void AddSideTriggers()
        {
            if (!base.Card.IsFlipped)
            {
                // Flip condition example: hero characters at 12 and 9 HP give a count of 1, which
                // is greater than 0, so the card flips. This search has no in-play filter.
                base.AddSideTrigger(base.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.FlipThisCharacterCardResponse), TriggerType.FlipCard, (PhaseChangeAction p) => base.FindCardsWhere((Card c) => c.IsHeroCharacterCard && c.HitPoints < 10).Count() > 0));
                base.AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => base.DealDamage(this.CharacterCard, (Card c) => c.IsHero, 2, DamageType.Energy, false, false, null, null, null, false, null, null, false), TriggerType.DealDamage));
            }
            else
            {
                // Flip-back example: in-play hero characters at 10, 15 and 8 HP give 2 versus 3,
                // so there is no flip; at 10, 15 and 11 both counts are 3 and it flips. Cards
                // whose HitPoints is null are left out of both counts.
                base.AddSideTrigger(base.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.FlipThisCharacterCardResponse), TriggerType.FlipCard, (PhaseChangeAction p) => base.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsHeroCharacterCard && c.HitPoints >= 10).Count() == base.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsHeroCharacterCard && c.HitPoints != null).Count()));
                // The 1 selects the single lowest-HP hero character. Example: with H = 4, that
                // card takes 3 radiant damage.
                base.AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => base.DealDamageToLowestHP(this.CharacterCard, 1, (Card c) => c.IsHeroCharacterCard, this.H - 1, DamageType.Radiant, false, false, null, 1, null, null), TriggerType.DealDamage));
                if (GameController.Game.IsAdvanced)
                {
                    base.AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.PlayTheTopCardOfTheVillainDeckWithMessageResponse), TriggerType.PlayCard));
                }
            }
            this.AddDefeatedIfDestroyedTriggers(false);
        }

        public override bool AskIfCardIsIndestructible(Card card)
        {
            // True only in advanced games while the front side is up, and only for scion cards.
            if (this.GameController.Game.IsAdvanced && !this.CharacterCard.IsFlipped && card.IsScion)
            {
                return true;
            }
            return false;
        }
    }
}
