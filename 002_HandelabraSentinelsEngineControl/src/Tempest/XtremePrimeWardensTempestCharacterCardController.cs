/*
 * Hero character card. Its power deals 1 lightning damage to one chosen target. If damage landed
 * on a non-character card, that card's end-phase effects are stopped until the start of this turn
 * taker's next turn. The incapacitated abilities are: raise lightning damage by 2 until that turn
 * start, have a chosen environment target deal 1 lightning damage to every target in play, or
 * destroy up to 2 environment cards. Each option waits for a coroutine to finish before reading
 * the results it stored.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class XtremePrimeWardensTempestCharacterCardController : HeroCharacterCardController
    {
        public XtremePrimeWardensTempestCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator UsePower(int index = 0)
        {
            List<DealDamageAction> storedDamage = new List<DealDamageAction>();
            // storedDamage receives the DealDamageAction, so the follow-up can check whether
            // damage landed and on which card.
            IEnumerator coroutine = base.SelectTargetAndDealDamage(this.Card, 1, DamageType.Lightning, false, false, null, null, storedDamage);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // FirstOrDefault gives null when nothing was stored, which skips the effect. Otherwise
            // the effect is added only if the action reports damage dealt.
            DealDamageAction dd = storedDamage.FirstOrDefault<DealDamageAction>();
            if (dd != null && dd.DidDealDamage)
            {
                // Character cards are left out, so hitting any character card adds no effect.
                if (dd.Target != null && !dd.Target.IsCharacter)
                {
                    // Scoped to the damaged card through IsSpecificCard, the effect blocks its
                    // Phase.End effects until this turn taker's next turn starts.
                    PreventPhaseEffectStatusEffect preventDestructionEffect = new PreventPhaseEffectStatusEffect(Phase.End);
                    preventDestructionEffect.UntilStartOfNextTurn(this.TurnTaker);
                    preventDestructionEffect.CardCriteria.IsSpecificCard = dd.Target;
                    coroutine = AddStatusEffect(preventDestructionEffect);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
            }
            yield break;
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // Case 0: the criteria sets only the damage type, so lightning damage from
                        // any source rises by 2; for example, 1 lightning becomes 3.
                        IncreaseDamageStatusEffect increaseDamage = new IncreaseDamageStatusEffect(2);
                        increaseDamage.DamageTypeCriteria.AddType(DamageType.Lightning);
                        increaseDamage.UntilStartOfNextTurn(this.TurnTaker);
                        IEnumerator coroutine = AddStatusEffect(increaseDamage);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }

                        break;
                    }
                case 1:
                    {
                        List<SelectCardDecision> storedCard = new List<SelectCardDecision>();
                        // Case 1: the player picks an environment card that is in play and is a
                        // target; the pick is stored so the damage can use it.
                        IEnumerator coroutine = SelectCard(this.DecisionMaker, SelectionType.CardToDealDamage, new LinqCardCriteria((Handelabra.Sentinels.Engine.Model.Card c) => c.IsInPlay && c.IsEnvironment && c.IsTarget, "environment", false, false, "target", "targets"), storedCard, false, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }

                        SelectCardDecision cardToDamageDec = storedCard.FirstOrDefault();
                        // If no decision was stored, no damage is dealt.
                        if (cardToDamageDec != null)
                        {
                            Card cardToDamage = cardToDamageDec.SelectedCard;
                            // The chosen card is the damage source, and the criteria matches every
                            // target in play, which includes the chosen card itself. Each target
                            // takes 1 lightning.
                            coroutine = DealDamage(cardToDamage, (Handelabra.Sentinels.Engine.Model.Card c) => c.IsInPlay && c.IsTarget, 1, DamageType.Lightning, false, false, null, null, null, false, null, null, false);
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(coroutine);
                                yield return null;
                            }
                        }
                        break;
                    }
                case 2:
                    // Case 2: this hero's controller destroys up to 2 cards, at least 0.
                    // Environment cards qualify whether or not they are targets.
                    IEnumerator destroyEnvironmentCoroutine = SelectAndDestroyCards(this.HeroTurnTakerController, new LinqCardCriteria((Handelabra.Sentinels.Engine.Model.Card c) => c.IsEnvironment, "environment", true, false, null, null), 2, false, new int?(0), null, null, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(destroyEnvironmentCoroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(destroyEnvironmentCoroutine);
                        yield return null;
                    }

                    break;
            }
            // As in the other controller, a final null is yielded after any case.
            yield return null;
        }
    }
}
