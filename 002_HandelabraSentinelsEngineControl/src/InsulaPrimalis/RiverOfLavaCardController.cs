/*
 * At the end of its owner's turn, each hero with equipment may destroy one equipment card. Hero
 * character cards of heroes reported as not destroying one then take H fire damage, where H is
 * GameController.Game.H. At the start of its owner's turn, the active heroes vote together. A
 * unanimous yes makes each of them discard the top 3 cards of their deck, and then the card
 * destroys itself.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.InsulaPrimalis
{
    public class RiverOfLavaCardController : CardController
    {
        public RiverOfLavaCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DestroyEquipmentResponse, new[] { TriggerType.DestroyCard, TriggerType.DealDamage });
            //Start of turn: if the heroes all agree, each discards the top 3 cards of their deck and this card is destroyed.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DiscardAndDestroyResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard });
        }

        private IEnumerator DestroyEquipmentResponse(PhaseChangeAction phaseChange)
        {
            List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
            // Only hero turn takers that have an equipment card are asked. The 1, 0, 0 arguments
            // and storedResults carry the choices into the damage step.
            IEnumerator selectDestroyE = EachPlayerDestroysTheirCards(new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && tt.HasCardsWhere((Card c) => IsEquipment(c)), "heroes with equipment cards in play"), new LinqCardCriteria((Card c) => IsEquipment(c), "equipment"), new int?(1), new int?(0), new int?(0), storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(selectDestroyE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(selectDestroyE);
                yield return null;
            }

            // These lazy queries are only evaluated when the damage criteria run, which is after
            // storedResults has been filled.
            IEnumerable<TurnTaker> heroesThatDidNotDestroyCards = from httc in GetHeroesThatDidNotDestroyCards(storedResults) select httc.TurnTaker;
            // Damage is limited to hero character targets that are in play with game text. For
            // example, with H of 4 and one hero declining, that hero's character card takes 4 fire
            // damage.
            IEnumerable<Card> characters = FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsTarget && c.IsHeroCharacterCard && heroesThatDidNotDestroyCards.Contains(c.Owner));
            IEnumerator dealDamageE = DealDamage(Card, (Card c) => characters.Contains(c), GameController.Game.H, DamageType.Fire);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }
        
        private IEnumerator DiscardAndDestroyResponse(PhaseChangeAction phaseChange)
        {
            // MakeUnanimousDecision reports its outcome in this list. An empty list is treated the
            // same as a no.
            List<bool> storedResults = new List<bool>();
            //Make a decision as a group on when to preform an action
            //If they all choose to do this, each discards and this card is destroyed
            Func<HeroTurnTakerController, bool> heroes = (HeroTurnTakerController hero) => !hero.IsIncapacitatedOrOutOfGame;
            IEnumerator yesNoE = base.MakeUnanimousDecision(new Func<HeroTurnTakerController, bool>(heroes), SelectionType.DiscardFromDeck, new int?(3), false, storedResults, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(yesNoE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(yesNoE);
                yield return null;
            }

            if (storedResults.Count() > 0 && storedResults.First())
            {
                foreach (HeroTurnTakerController httc in base.GameController.AllHeroControllers.Where(heroes))
                {
                    IEnumerator moveCardsE = DiscardCardsFromTopOfDeck(httc, 3, false, null, false, null);
                    if (this.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(moveCardsE);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(moveCardsE);
                        yield return null;
                    }
                }
                // The card is destroyed only after every discard has resolved.
                IEnumerator destroyE = DestroyCard(Card, false, null, null, null, null, null, null);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(destroyE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(destroyE);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
