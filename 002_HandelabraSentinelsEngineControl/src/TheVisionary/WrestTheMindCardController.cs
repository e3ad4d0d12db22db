using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class WrestTheMindCardController : CardController
    {
        //==========================================================
        // Whenever damage would be dealt by the target of this card,
        // redirect that damage to a target other than its target.
        // When damage is redirected, that target and Obscura each
        // take 3 Psychic damage from Obscura.
        //==========================================================

        private int RedirectedDamage { get; set; }

        /// <summary>
        /// Forced false so the redirect decision made during a preview is not skipped.
        /// </summary>
        public override bool AllowFastCoroutinesDuringPretend
        {
            get
            {
                return false;
            }
        }

        public WrestTheMindCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            this.RedirectedDamage = 0;
        }

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            // Character cards cannot be chosen, so this card can only attach to non-character
            // targets.
            IEnumerator moveE = this.SelectCardThisCardWillMoveNextTo(new LinqCardCriteria((Card c) => c.IsTarget && !c.IsCharacter, "non-character targets"), storedResults, isPutIntoPlay, decisionSources);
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
            //"Whenever damage would be dealt by this card's target,
            //  redirect that damage to one other target"
            base.AddTrigger<DealDamageAction>((DealDamageAction dealDamage) => base.IsThisCardNextToCard(dealDamage.DamageSource), new Func<DealDamageAction, IEnumerator>(this.RedirectDamageResponse), TriggerType.RedirectDamage, TriggerTiming.Before);
            //"Whenever damage is redirected, that target and Obscura take 3 Psychic damage"
            base.AddTrigger<DealDamageAction>((DealDamageAction dealDamage) => base.IsThisCardNextToCard(dealDamage.DamageSource) && this.RedirectedDamage > 0, new Func<DealDamageAction, IEnumerator>(this.TakeDamageResponse), TriggerType.DealDamage, TriggerTiming.After);

            AddIfTheCardThatThisCardIsNextToLeavesPlayDestroyThisCardTrigger();      // Destroy this card when target is destroyed          
        }

        private IEnumerator RedirectDamageResponse(DealDamageAction dealDamage)
        {
            List<SelectCardDecision> selectedTarget = new List<SelectCardDecision>();

            //Select a card to redirect damage
            IEnumerator redirectE = this.SelectTargetAndRedirectDamage(dealDamage, (Card card) => card.IsInPlay && card.IsTarget && card != dealDamage.Target, true, selectedTarget);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(redirectE);
            }
            else
            {
                GameController.ExhaustCoroutine(redirectE);
                yield return null;
            }

            // Only an actual selection counts. Declining leaves the counter at zero, so no
            // retaliation happens.
            if (!base.GameController.PretendMode && selectedTarget.Count() > 0 && selectedTarget.FirstOrDefault().SelectedCard != null)
            {
                //The damage was redirected, flag the event
                RedirectedDamage++;
            }

            yield break;
        }

        private IEnumerator TakeDamageResponse(DealDamageAction dealDamage)
        {
            //Obscura deals the target 3 Psychic damage
            IEnumerator dealDamageE = this.DealDamage(base.CharacterCard, dealDamage.DamageSource.Card, 3, DamageType.Psychic);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }

            //Obscura then also takes 3 Psychic damage
            IEnumerator selfDamageE = this.DealDamage(base.CharacterCard, base.CharacterCard, 3, DamageType.Psychic);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selfDamageE);
            }
            else
            {
                GameController.ExhaustCoroutine(selfDamageE);
                yield return null;
            }

            //Reset our flag
            RedirectedDamage--;

            yield break;
        }
    }
}
