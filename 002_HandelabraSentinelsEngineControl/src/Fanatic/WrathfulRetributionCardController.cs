/*
 * Makes Fanatic discard 3 cards and, only if all 3 discards succeed, lets her deal a selected
 * target radiant damage equal to her maximum HP minus current HP. The discard results are
 * collected in a list that decides the branch, and the same HP gap feeds both the damage and an
 * on-card display.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class WrathfulRetributionCardController : CardController
    {
        public WrathfulRetributionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            //Fanatic's maximum HP minus her current HP is m.
            SpecialStringMaker.ShowSpecialString(() => "Fanatic's maximum HP minus her current HP is " + GetMaximumHPMinusCurrentHP() + ".");
        }

        public override IEnumerator Play()
        {
            //"{FanaticCharacter} discards 3 cards. If all three discards are successful, she deals a target m radiant damage, where m is her maximum HP minus her current HP. Otherwise, {FanaticCharacter} cannot deal damage with 'Wrathful Retribution'."
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            // storedResults receives the discard actions so the count of actual discards can be
            // checked afterwards.
            IEnumerator discardE = this.SelectAndDiscardCards(this.HeroTurnTakerController, 3, false, null, storedResults, false, null, null, null, SelectionType.DiscardCard);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(discardE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(discardE);
                yield return null;
            }

            // E.g. with only 2 cards in hand fewer than 3 discards occur, so the refusal message
            // is sent and no damage is dealt.
            if (GetNumberOfCardsDiscarded(storedResults) == 3)
            {
                // Computed after the discards, at the moment of dealing; e.g. 30 maximum and 18
                // current gives 12 damage.
                int maximumHPMinusCurrentHP = GetMaximumHPMinusCurrentHP();

                IEnumerator damageE = this.SelectTargetAndDealDamage(this.CharacterCard, maximumHPMinusCurrentHP, DamageType.Radiant);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(damageE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(damageE);
                    yield return null;
                }
            }
            else
            {
                IEnumerator refusalE = this.GameController.SendMessageAction("3 cards were not discarded, so no damage will be dealt.", Priority.High, this.GetCardSource());
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(refusalE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(refusalE);
                    yield return null;
                }

                Log.Debug("3 cards were not discarded, so no damage will be dealt.");
            }
                yield break;
        }

        /// <summary>
        /// Returns the gap between maximum and current HP, or 0 when either value is missing, so
        /// the display and damage never read an absent value.
        /// </summary>
        private int GetMaximumHPMinusCurrentHP()
        {
            if (CharacterCard.HitPoints.HasValue && CharacterCard.MaximumHitPoints.HasValue)
            {
                return CharacterCard.MaximumHitPoints.Value - CharacterCard.HitPoints.Value;
            }
            else
            {
                return 0;
            }
        }
    }
}
