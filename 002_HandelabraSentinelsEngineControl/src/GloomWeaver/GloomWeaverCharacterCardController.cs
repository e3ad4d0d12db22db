using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    /// <summary>
    /// Villain character: the front side flips on three relics in play or loses on three in the
    /// trash; the back side deals damage at the end of each turn.
    /// </summary>
    public class GloomWeaverCharacterCardController : VillainCharacterCardController    
    {
        public GloomWeaverCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Relic count is shown only on the front side, where it decides the flip and the loss.
            SpecialStringMaker.ShowNumberOfCardsAtLocations(()=> new Location[] { TurnTaker.PlayArea, TurnTaker.Trash }, new LinqCardCriteria(c => c.IsRelic, "relic"), () => true).Condition = () => !Card.IsFlipped;

            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, H - 1).Condition = () => Card.IsFlipped;
            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1).Condition = () => Card.IsFlipped && TurnTaker.IsAdvanced;

            // In challenge mode this controller is registered so that AskIfCardIsIndestructible is
            // consulted.
            if (IsGameChallenge)
            {
                AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
            }
        }

        public override void AddSideTriggers()
        {
            // The Zombie Servant is played from the trash each time a cultist is actually
            // destroyed, on either side.
            Func<DestroyCardAction, bool> zombieCriteria = d => d.CardToDestroy.Card.IsCultist && d.WasCardDestroyed;
            AddSideTrigger(AddTrigger((DestroyCardAction d) => zombieCriteria(d), (DestroyCardAction p) => PlayCardFromLocation(TurnTaker.Trash, "ZombieServant", true, null, false, true, true), TriggerType.PlayCard, TriggerTiming.After));

            // The exact check == 3 means the flip and the hero win fire only at three relics, not
            // at more.
            if (!Card.IsFlipped)
            {
                //At the start of the villain turn and there are three Villain Relics in the Villain play area, flip this card
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => FlipCard(CharacterCardController), TriggerType.FlipCard, (PhaseChangeAction p) => FindCardsWhere((Card c) => c.IsVillain && c.IsRelic && c.IsInPlayAndHasGameText).Count() == 3));
                
                //At the start of the villain turn and there are three Villain Relics in the Villain trash, the Heroes win
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => GameOver(EndingResult.AlternateVictory, "There are 3 Villain Relics in the Villain trash. The Heroes win!"), TriggerType.GameOver, (PhaseChangeAction p) => FindCardsWhere((Card c) => c.IsRelic && c.IsVillain && c.IsInTrash).Count() == 3));

                if (this.GameController.Game.IsAdvanced)
                {
                    //This card is immune to melee and projectile damage.

                    AddSideTrigger(AddImmuneToDamageTrigger((DealDamageAction d) => d.Target == Card && (d.DamageType == DamageType.Melee || d.DamageType == DamageType.Projectile)));
                }
            }
            else
            {
                //At the end of the villain turn, this card deals the H - 1 hero targets with the highest HP X toxic damage, Where X is 2 plus the number of Voodoo Pins in play.
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageToHighestResponse, TriggerType.DealDamage));

                if (this.GameController.Game.IsAdvanced)
                {
                    // On the advanced back side the hero target with the lowest HP also takes H
                    // infernal damage.
                    AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, p => DealDamageToLowestHP(CharacterCard, 1, (Card c) => c.IsHero, H, DamageType.Infernal, false, false, null, 1, null, null), TriggerType.DealDamage);
                }
            }

            AddDefeatedIfDestroyedTriggers(false);
        }

        private IEnumerator DealDamageToHighestResponse(PhaseChangeAction p)
        {
            //This card deals the H - 1 hero targets with the highest HP X toxic damage, Where X is 2 plus the number of Voodoo Pins in play.
            Func<Card, int?> dynamicDamageAmount = (Card card) => 2 + GameController.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsVoodooPin, realCardsOnly: true).Count();

            // H - 1 targets are hit; with four heroes that is the three with the highest HP.
            IEnumerator damageE = DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, dynamicDamageAmount, DamageType.Toxic, false, false, null, () => H - 1, null, null, false);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damageE);

                yield return null;
            }
        }

        public override IEnumerator AfterFlipCardImmediateResponse()
        {
            IEnumerator e = base.AfterFlipCardImmediateResponse();
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);

                yield return null;
            }

            // HP is gained only when flipping to the back side, not when flipping back.
            if (Card.IsFlipped)
            {
                //when this card is flipped, it gains {H * 10} HP.

                e = this.GainHP(CharacterCard, H * 10);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(e);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(e);

                    yield return null;
                }
            }
        }

        //in the game challenge mode, Villain relics are considered indestructible
        public override bool AskIfCardIsIndestructible(Card card)
        {
            // Only villain relics become indestructible, and only in challenge mode.
            if (IsGameChallenge && card.IsVillain && card.IsRelic)
            {
                return true;
            }

            return false;
        }
    }
}
