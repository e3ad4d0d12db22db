/*
 * Spite's two-sided character card, whose active triggers are swapped when the card flips. On the
 * front, damage Spite deals heals him by the same amount, his end of turn plays the top villain
 * card and hits the highest-HP hero target, and his start of turn flips the card once 5 or more
 * drugs are in play. On the back, villain card plays, and reshuffles needed to play from an empty
 * deck, are cancelled and turned into damage to the lowest-HP hero target. The flip trigger is
 * added once, while side triggers are removed and rebuilt after each flip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
	public class SpiteCharacterCardController : VillainCharacterCardController
	{
		public SpiteCharacterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// Each special string shows only on its side: the highest-HP hero and the drug count
			// on the front, the lowest-HP hero on the back, matching the targets each side's
			// triggers use.
			SpecialStringMaker.ShowHeroTargetWithHighestHP().Condition = () => !this.Card.IsFlipped;
			SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((c) => c.IsDrug, "drug", true, false)).Condition = () => !this.Card.IsFlipped;
			SpecialStringMaker.ShowHeroTargetWithLowestHP().Condition = () => this.Card.IsFlipped;
		}

        public override void AddTriggers()
        {
            // AddTriggers is called again after every flip, so this flag keeps the flip trigger
            // from being added a second time while the side triggers are rebuilt.
            if (!AddedFlipTriggers)
            {
                AddedFlipTriggers = true;
                AddTrigger<FlipCardAction>((FlipCardAction f) => f.CardToFlip == this, (FlipCardAction f) => this.AfterFlipCardResponse(f), new[] { TriggerType.GainHP }, TriggerTiming.After);
            }
            AddSideTriggers();
        }

        public override void AddSideTriggers()
        {
            if (!this.Card.IsFlipped)
            {
                // Healing is skipped while the character card is being destroyed, and only damage
                // that actually landed counts.
                AddSideTrigger(AddTrigger((DealDamageAction dd) => !this.CharacterCardController.IsBeingDestroyed && dd.DamageSource.IsSameCard(this.CharacterCard) && dd.DidDealDamage, (DealDamageAction dd) => this.RegainHPDamageDealtResponse(dd), new TriggerType[] { TriggerType.GainHP }, TriggerTiming.After));
                // At the end of Spite's own turn he plays a card and then deals damage.
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction pca) => this.EndOfTurnPlayAndDealDamageResponse(pca), new TriggerType[] { TriggerType.PlayCard, TriggerType.DealDamage }));

                // Checked at the start of Spite's own turn, before any flip-side triggers exist.
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction pca) => this.StartOfTurnCheckIfShouldFlipResponse(pca), new TriggerType[] {TriggerType.Hidden }));

                // Advanced mode adds a start-of-turn heal of H + 2 on the front side, so 6 HP with
                // H = 4.
                if (GameController.Game.IsAdvanced)
                {
                    AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction pca) => this.StartOfTurnAdvancedGainHPResponse(pca), TriggerType.GainHP));
                }
            }
            else
            {
                Func<PlayCardAction, bool> additionalCriteria = (PlayCardAction p) => p.CardToPlay.IsVillain;
                // Timing is Before, so the response can cancel the villain play before the card
                // enters play.
                AddSideTrigger(AddTrigger((PlayCardAction p) => additionalCriteria(p), (PlayCardAction p) => this.DealDamageInsteadOfPlayCardResponse(p), TriggerType.DealDamage, TriggerTiming.Before));
                // Matches only a reshuffle of Spite's own trash when his deck is empty and the
                // shuffle is needed to play a card, so the back side cannot get a card into play
                // by reshuffling either.
                AddSideTrigger(AddTrigger((ShuffleTrashIntoDeckAction s) => s.TurnTakerController == this.TurnTakerController && this.TurnTaker.Deck.Cards.Count() == 0 && s.NecessaryToPlayCard, (ShuffleTrashIntoDeckAction s) => this.DealDamageInsteadOfPlayCardResponse(s), TriggerType.DealDamage, TriggerTiming.Before));

                if (GameController.Game.IsAdvanced)
                {
                    // On the back side in advanced mode, damage dealt to Spite's character card is
                    // reduced by 1.
                    AddSideTrigger(AddReduceDamageTrigger(c => c == this.CharacterCard, 1));
                }
            }

            AddDefeatedIfDestroyedTriggers(false);
        }

        public override IEnumerator AfterFlipCardImmediateResponse()
        {
            // Side triggers are cleared before AddTriggers rebuilds them from the now-current
            // IsFlipped value. Without the removal, the old side's triggers would stay active
            // alongside the new ones.
            RemoveSideTriggers();
            AddTriggers();
            yield break;
        }

        protected IEnumerator AfterFlipCardResponse(FlipCardAction flipCard)
        {
            //destroy non-drugs
            IEnumerable<Card> villainCardsOtherThanDrugCardsAndSpite = GameController.FindCardsWhere((Card c) => c.IsVillain && !c.IsDrug && c != CharacterCard, true);
            IEnumerator coroutine = DestroyCards(base.DecisionMaker, (Card c) => villainCardsOtherThanDrugCardsAndSpite.Contains(c));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }

            //gain hp advanced
            if (GameController.Game.IsAdvanced)
            {
                // Advanced only: after flipping, Spite regains H * 5 HP, so 20 with H = 4.
                coroutine = GainHP(CharacterCard, H * 5);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }
        }

        private IEnumerator RegainHPDamageDealtResponse(DealDamageAction dd)
        {
            // Heals exactly the damage dealt; an Amount of 0 skips the heal.
            int amountToHeal = dd.Amount;
            if (amountToHeal > 0)
            {
                IEnumerator coroutine = GainHP(CharacterCard, amountToHeal);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }

        private IEnumerator EndOfTurnPlayAndDealDamageResponse(PhaseChangeAction phaseChange)
        {
            //play card, damage hero
            IEnumerator coroutine = PlayTheTopCardOfTheVillainDeckResponse(phaseChange);
            // The hero target with the highest HP takes H - 1 energy damage, for example 3 with H
            // = 4.
            IEnumerator damageCoroutine = DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, H - 1, DamageType.Energy);

            if (UseUnityCoroutines)
            {
                // The card is played before the damage is dealt, so its effect is already in place
                // when the damage happens.
                yield return GameController.StartCoroutine(coroutine);
                yield return GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                GameController.ExhaustCoroutine(damageCoroutine);
            }
        }

        private IEnumerator StartOfTurnCheckIfShouldFlipResponse(PhaseChangeAction phaseChange)
        {
            //if 5 drugs, flip to spite
            if (GameController.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsDrug, true).Count() >= 5)
            {
                IEnumerator coroutine = FlipCard(CharacterCardController, null, false, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }

            yield break;
        }
        private IEnumerator StartOfTurnAdvancedGainHPResponse(PhaseChangeAction phaseChange)
        {
            IEnumerator coroutine = GainHP(CharacterCard, H + 2);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        private IEnumerator DealDamageInsteadOfPlayCardResponse(GameAction action)
        {
            //cancel action, Spite deal damage
            string message = this.TurnTaker.Name + " would have played a card, but will instead deal damage.";
            // When exactly one hero target with game text is in play, a different message is sent
            // instead.
            if(this.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsHero && c.IsTarget).Count() == 1)
            {
                message = this.TurnTaker.Name + " will not play a card nor deal damage, as the only hero target in play is the hero target with the lowest HP.";
            }

            IEnumerator coroutine = SendMessage(message, Priority.Low, null);
            // Cancelling the play or the reshuffle means no villain card reaches play this way.
            IEnumerator cancelCoroutine = CancelAction(action, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
                yield return GameController.StartCoroutine(cancelCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                GameController.ExhaustCoroutine(cancelCoroutine);
            }


            // Damage follows only when more than one active hero turn taker remains; with just
            // one, the action is cancelled and nothing is dealt.
            if (base.FindActiveHeroTurnTakerControllers().Count() > 1)
            {
                // TargetInfo limits the hit to one hero target with the lowest HP, which takes 1
                // projectile damage from Spite.
                coroutine = base.DealDamage(CharacterCard, (Card c) => c.IsHero, 1, DamageType.Projectile, false, false, null, null, null, false, new TargetInfo(HighestLowestHP.LowestHP, 1, 1, new LinqCardCriteria((Card c) => c.IsHero, "the hero target with the lowest HP")));

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }

            yield break;
        }
    }
}
