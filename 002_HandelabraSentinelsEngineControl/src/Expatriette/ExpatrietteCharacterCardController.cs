/*
 * Two hero character controllers, a base one and a DarkWatch variant, each with one power and
 * three incapacitated abilities chosen by index. Every step builds an engine coroutine and runs it
 * with the same pattern: yield it under Unity, or exhaust it synchronously otherwise. The base
 * power plays a card from hand. The variant's power adds a one-point damage increase for this
 * card. Incapacitated ability index 2 builds a status effect: a one-shot post-power damage rider
 * in the base version, and a one-use damage reduction for hero targets in the variant. Indexes
 * other than 0 to 2 match no case and do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Expatriette
{
    public class ExpatrietteCharacterCardController : HeroCharacterCardController
    {
        public ExpatrietteCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Ignores index and delegates the whole choice of card to SelectAndPlayCardFromHand for
        /// this hero's controller.
        /// </summary>
        public override System.Collections.IEnumerator UsePower(int index = 0)
        {
            var coroutine = base.SelectAndPlayCardFromHand(this.HeroTurnTakerController, true);

            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch(index)
            {
                case 0:
                    //One hero may use a power now.
                    IEnumerator coroutine = base.SelectHeroToUsePower(this.HeroTurnTakerController);

                    if (UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutine);
                    }
                    break;
                // The criteria require HitPoints to equal exactly 1, so a target at 2 HP or more
                // cannot be chosen.
                case 1:
                    //Destroy 1 target with 1 HP.
                    IEnumerator destroyCoroutine = base.SelectAndDestroyCard(this.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsTarget && c.HitPoints == 1, "targets with 1 HP", false));

                    if (UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(destroyCoroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(destroyCoroutine);
                    }
                    break;
                case 2:
                    //The next time a hero uses a power this turn, that hero deals 1 target 1 Projectile damage.
                    List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
                    {
                        // The selection is recorded in storedResults, which is checked below to
                        // find out whether a hero was actually picked.
                        IEnumerator chooseHeroCo = base.SelectHeroTurnTaker(this.HeroTurnTakerController, SelectionType.DealDamageAfterUsePower, storedResults);

                        if (UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(chooseHeroCo);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(chooseHeroCo);
                        }

                        // If the player picks no hero or the decision is not completed, no status
                        // effect is added.
                        if (storedResults.Any((SelectTurnTakerDecision d) => d.Completed && d.SelectedTurnTaker != null && d.SelectedTurnTaker.IsHero))
                        {
                            TurnTaker tt = storedResults.FirstOrDefault().SelectedTurnTaker;

                            if (tt.IsHero)
                            {
                                // A hero with several character cards gets no single source card
                                // (null). The effect then depends on the turn-taker criteria set
                                // below.
                                var soleCharacterCard = tt.ToHero().HasMultipleCharacterCards ? null : tt.ToHero().CharacterCard;
                                var status = new DealDamageAfterUsePowerStatusEffect(tt.ToHero(), soleCharacterCard, null, 1, DamageType.Projectile, 1, false);
                                // Restricts the effect to powers used by the chosen hero's turn
                                // taker.
                                status.TurnTakerCriteria.IsSpecificTurnTaker = tt.ToHero();
                                // For a single-character hero, destroying that character card ends
                                // the effect. Multi-character heroes have no such expiry.
                                if(!tt.ToHero().HasMultipleCharacterCards)
                                {
                                    status.CardDestroyedExpiryCriteria.Card = tt.ToHero().CharacterCard;
                                }
                                // With one use and an end-of-turn expiry, the effect fires on the
                                // next power only, and lapses unused if no power is used this
                                // turn.
                                status.NumberOfUses = 1;
                                status.UntilThisTurnIsOver(base.Game);

                                IEnumerator effectCo = base.AddStatusEffect(status, true);
                                if (UseUnityCoroutines)
                                {
                                    yield return base.GameController.StartCoroutine(effectCo);
                                }
                                else
                                {
                                    base.GameController.ExhaustCoroutine(effectCo);
                                }
                            }
                        }
                    }
                    break;
            }
            yield break;
        }
    }

    /// <summary>
    /// Alternate Expatriette character with a different power and different incapacitated abilities
    /// at indexes 1 and 2.
    /// </summary>
    public class DarkWatchExpatrietteCharacterCardController : HeroCharacterCardController
    {
        public DarkWatchExpatrietteCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override System.Collections.IEnumerator UsePower(int index = 0)
        {
            // The increase applies only to damage whose source is this card, ends if this card is
            // destroyed, and otherwise lasts until the end of this turn taker's next turn.
            IncreaseDamageStatusEffect increaseDamage = new IncreaseDamageStatusEffect(1);
            increaseDamage.SourceCriteria.IsSpecificCard = this.Card;
            increaseDamage.CardDestroyedExpiryCriteria.Card = this.Card;
            increaseDamage.UntilEndOfNextTurn(this.TurnTaker);

            IEnumerator statusCoroutine = base.AddStatusEffect(increaseDamage, true);

            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(statusCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(statusCoroutine);
            }
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    //One hero may use a power now.
                    IEnumerator coroutine = base.SelectHeroToUsePower(this.HeroTurnTakerController);

                    if (UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutine);
                    }
                    break;
                case 1:
                    //Destroy 1 ongoing.
                    IEnumerator destroyCoroutine = base.SelectAndDestroyCard(this.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing"));

                    if (UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(destroyCoroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(destroyCoroutine);
                    }
                    break;
                case 2:
                    //Reduce the next damage dealt to a hero target by 1.
                    ReduceDamageStatusEffect reduceDamage = new ReduceDamageStatusEffect(1);
                    reduceDamage.TargetCriteria.IsHero = true;
                    reduceDamage.TargetCriteria.IsTarget = true;
                    reduceDamage.NumberOfUses = 1;

                    IEnumerator statusCoroutine = base.AddStatusEffect(reduceDamage, true);

                    if (UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(statusCoroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(statusCoroutine);
                    }
                    break;
            }

            yield break;
        }
    }
}
