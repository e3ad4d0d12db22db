/*
 * Runs a two-sided villain character whose behavior turns on which hero character cards are
 * infected. The front side flips at the start of the villain turn once every hero is infected or
 * out. It also hits heroes whenever an Infection card is destroyed, and in advanced games it
 * raises damage from itself and from infected cards. The back side damages infected heroes, flips
 * back once any active hero is uninfected, and lends two powers to each infected hero. Both sides
 * hit every hero target at end of turn.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
 
namespace Handelabra.Sentinels.Engine.Controller.PlagueRat
{
    public class PlagueRatCharacterCardController : VillainCharacterCardController
    {
        /// <summary>
        /// Shared by the special string and the back side's damage, so both pick out the same
        /// infected hero character cards.
        /// </summary>
        private Func<Card, bool> infectedHeroes = (Card c) => c.IsHeroCharacterCard && c.IsInfected;

        public PlagueRatCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            this.SpecialStringMaker.ShowListOfCards(new LinqCardCriteria(this.infectedHeroes, "infected hero", useCardsSuffix: true), () => true);
        }

        public override void AddTriggers()
        {
            // Challenge games add 1 toxic damage to every non-villain target at the start of the
            // villain turn, registered before the base triggers.
            if (IsGameChallenge)
            {
                this.AddDealDamageAtStartOfTurnTrigger(base.TurnTaker, base.Card, c => !c.IsVillain, TargetType.All, 1, DamageType.Toxic);
            }
            base.AddTriggers();
        }

        public override void AddSideTriggers()
        {
            // Contribution is cleared first and re-added only in the flipped branch, so heroes get
            // the extra powers only while the back side is up.
            RemoveAsPowerContributor();

            if (!Card.IsFlipped)
            {
                // Flip condition: every hero is infected or incapacitated/out of game; All returns
                // true for an empty hero list, so that case flips too.
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => FlipCard(this), TriggerType.FlipCard, (PhaseChangeAction p) => this.GameController.AllHeroes.All(tt => this.IsInfected(tt) || tt.IsIncapacitatedOrOutOfGame)));

                // Matches Infection by Identifier, and WasCardDestroyed keeps prevented
                // destructions from counting; each real destruction deals H toxic damage to every
                // hero target.
                Func<DestroyCardAction, bool> cardCriteria = (DestroyCardAction d) => d.CardToDestroy.Card.Identifier == "Infection" && d.WasCardDestroyed;
                AddSideTrigger(this.AddTrigger<DestroyCardAction>(cardCriteria, (DestroyCardAction d) => this.DealDamage(this.CharacterCard, (Card c) => c.IsHero, this.H, DamageType.Toxic), TriggerType.DealDamage, TriggerTiming.After));

                if (GameController.Game.IsAdvanced)
                {
                    // Advanced front side: damage from this character or any infected card gets
                    // +1, so a 2-damage hit becomes 3.
                    AddSideTrigger(AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(base.CharacterCard) || (dd.DamageSource.IsCard && dd.DamageSource.Card.IsInfected), 1));
                }
            }
            else
            {
                AddAsPowerContributor();
                AddSideTrigger(base.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, DealDamageThenFlipResponse, new TriggerType[2] {
                    TriggerType.DealDamage,
                    TriggerType.FlipCard
                })
                );

                if (GameController.Game.IsAdvanced)
                {
                    // Advanced back side also heals H times 2 each villain turn start, e.g. 8 HP
                    // when H is 4.
                    AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => this.GainHP(CharacterCard, this.H * 2), TriggerType.GainHP));
                }
            }

            // Sits outside the branch, so on either side the character deals 1 melee damage to
            // each hero target at the end of its turn.
            AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => this.DealDamage(this.CharacterCard, (Card c) => c.IsHero, 1, DamageType.Melee, true), TriggerType.DealDamage));
            AddDefeatedIfDestroyedTriggers();
        }

        private IEnumerator DealDamageThenFlipResponse(PhaseChangeAction action)
        {
            IEnumerator coroutine = this.DealDamage(this.CharacterCard, (Card c) => this.infectedHeroes(c), 2, DamageType.Toxic);
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }

            // Checked after the damage has finished, so a hero incapacitated by it no longer
            // counts; one uninfected active hero, even beside three infected ones, is enough to
            // flip back.
            if (base.GameController.AllHeroes.Any((HeroTurnTaker htt) => !this.IsInfected(htt) && !htt.IsIncapacitatedOrOutOfGame))
            {
                coroutine = base.FlipCard(this);
                if (this.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }

        public override IEnumerable<Power> AskIfContributesPowersToCardController(CardController cardController)
        {
            // Only an infected hero character card with a hero turn taker controller, whose owner
            // is still in the game, receives powers; any other controller gets null, meaning none.
            if (cardController.HeroTurnTakerController != null && cardController.Card.IsHeroCharacterCard && cardController.Card.Owner.IsHero && !cardController.Card.Owner.ToHero().IsIncapacitatedOrOutOfGame && cardController.Card.IsInfected)
            {
                // Indexed 0 and 1 on the receiving card, and each response is bound to that hero's
                // controller, so the hero's own card is the damage source.
                Power power = new Power(cardController.HeroTurnTakerController, cardController, "Your hero deals a hero target 3 toxic damage. Your hero regains 3 HP.", this.DealDamageAndGainHPResponse(cardController), 0, null, base.GetCardSource());
                Power selfDamagePower = new Power(cardController.HeroTurnTakerController, cardController, "Your hero deals themself {H} toxic damage. Destroy a card named Infection.", this.DealDamageToSelfAndDestroyCardResponse(cardController), 1, null, base.GetCardSource());
                return new Power[]
                {
                power,
                selfDamagePower
                };
            }
            return null;
        }

        private IEnumerator DealDamageAndGainHPResponse(CardController characterCard)
        {
            // The hero's card picks any hero target, itself included, for 3 toxic, then regains 3
            // HP; the two coroutines are built up front but run strictly in order.
            IEnumerator coroutine = base.SelectTargetAndDealDamage(characterCard.Card, 3, DamageType.Toxic, false, false, (Card c) => c.IsHero, null, null, false, false, null, null, false, null, null);
            IEnumerator gainHPCoroutine = base.GainHP(characterCard.Card, 3);
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(gainHPCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(gainHPCoroutine);
            }
            yield break;
        }

        private IEnumerator DealDamageToSelfAndDestroyCardResponse(CardController characterCard)
        {
            // The self-damage runs first, even when no card titled Infection is left to destroy
            // afterward.
            IEnumerator coroutine = base.DealDamage(characterCard.Card, characterCard.Card, this.H, DamageType.Toxic, false, false, false, null, null, null);
            IEnumerator destroyInfectionCoroutine = base.SelectAndDestroyCard(characterCard.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.Title == "Infection", "Infection", true, false, null, null), false, null);
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(destroyInfectionCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(destroyInfectionCoroutine);
            }
            yield break;
        }
    }
}
