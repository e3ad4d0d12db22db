/*
 * A card that is immune to fire damage dealt to itself and can take damage meant for hero
 * character cards. Before a hero character card is dealt damage, the trigger runs if any magma
 * crystal is in a hand. The response then asks for a hero who holds a crystal; that hero may
 * discard one, and only after a discard is the damage redirected to this card. Both selections go
 * through lists filled by the engine, and each later step checks those lists before acting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Linq.Expressions;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Magmaria
{
    public class InnerCoreTunnelerCardController : CardController
    {
        public InnerCoreTunnelerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        public override void AddTriggers()
        {
            this.AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == this.Card && dd.DamageType == DamageType.Fire);

            // The condition matches a crystal in any hand, and the response narrows this to hero
            // hands. Before timing lets the redirect change the target ahead of the damage.
            this.AddTrigger<DealDamageAction>((DealDamageAction dd) => this.FindCardsWhere(c => this.IsMagmaCrystal(c) && c.Location.IsHand).Count() > 0 && dd.Target.IsHeroCharacterCard, MagmaCrystalDiscardResponse, new TriggerType[]
            {
                TriggerType.DiscardCard,
                TriggerType.RedirectDamage
            }, TriggerTiming.Before);
        }

        private IEnumerator MagmaCrystalDiscardResponse(DealDamageAction dd)
        {
            List<SelectTurnTakerDecision> heroes = new List<SelectTurnTakerDecision>();
            // Only heroes that hold at least one magma crystal card in hand can be selected.
            LinqTurnTakerCriteria criteria = new LinqTurnTakerCriteria((TurnTaker tt) => tt != null && tt.IsHero && tt.ToHero().Hand.Cards.Where(c => this.IsMagmaCrystal(c)).Count() > 0, "heroes with magma crystal cards in hand");
            List<DealDamageAction> damageInfo = new List<DealDamageAction>();
            // The damage action under consideration is passed into both decisions.
            damageInfo.Add(dd);
            // DecisionMaker picks the hero, and the decision is stored in heroes.
            IEnumerator coroutine = this.SelectHeroTurnTaker(this.DecisionMaker, SelectionType.DiscardCardToRedirectToCardSource, heroes, true, false, criteria, null, damageInfo);
            if(this.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            } else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            SelectTurnTakerDecision decision = heroes.FirstOrDefault<SelectTurnTakerDecision>();
            // No selected turn taker or a non-hero selection ends the response, leaving the damage
            // unchanged.
            if(decision != null && decision.SelectedTurnTaker != null && decision.SelectedTurnTaker.IsHero)
            {
                HeroTurnTakerController htc = FindHeroTurnTakerController(decision.SelectedTurnTaker.ToHero());
                LinqCardCriteria crit = new LinqCardCriteria((Card c) => this.IsMagmaCrystal(c), "magma crystal", true, false, null, null);
                List<DiscardCardAction> discards = new List<DiscardCardAction>();
                if(htc != null)
                {
                    // The discard is limited to magma crystals, and every discard made is recorded
                    // in discards.
                    coroutine = this.SelectAndDiscardCard(htc, true, crit.Criteria, discards, SelectionType.DiscardCardToRedirectToCardSource, damageInfo, htc.TurnTaker);
                    if (this.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }

                    // Damage is redirected only if a discard was recorded; when the discard is
                    // declined, the original target still takes the damage.
                    if(discards.Count() > 0)
                    {
                        // The damage moves onto this card, so redirected fire damage also meets
                        // the fire immunity added above.
                        coroutine = this.RedirectDamage(dd, this.Card);
                        if (this.UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                    }
                }
            }
        }
    }
}
