using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    /// <summary>
    /// Controller for the villain's character card, which switches between two sides with different
    /// start- and end-of-turn rules.
    /// </summary>
    public class CitizenDawnCharacterCardController : VillainCharacterCardController
    {
        public CitizenDawnCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            //show whether the card has been flipped already or not
            SpecialStringMaker.ShowIfElseSpecialString(() => GameController.Game.Journal.WasCardFlippedThisGame(this.Card), () => $"Citizen Dawn has already been flipped this game.", () => $"Citizen Dawn has not yet been flipped this game.", () => !Card.IsFlipped);

            //show the number of Citizens currently in the trash (only when not flipped yet)
            SpecialString trashCitizens = SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsCitizen, "citizen"));
            // The trash count only matters before the first flip, so it is hidden once the card
            // has been flipped at any point this game, even after flipping back.
            trashCitizens.Condition = () => !Card.IsFlipped && !GameController.Game.Journal.WasCardFlippedThisGame(base.Card);

            //show the number of citizens currently in play (only when flipped)
            SpecialString playCitizens = SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsCitizen, "citizen"));
            playCitizens.Condition = () => Card.IsFlipped;

            //show the hero target with the highest HP (outside Challenge mode only while not flipped)
            SpecialString highestHealth = SpecialStringMaker.ShowHeroTargetWithHighestHP();
            // In Challenge mode the highest-HP display stays visible on both sides, because the
            // challenge trigger in AddTriggers targets the highest-HP heroes whichever side is up.
            if (!IsGameChallenge)
            {
                highestHealth.Condition = () => !Card.IsFlipped;
            }
        }

        public override void AddTriggers()
        {
            // Challenge rules live here rather than in AddSideTriggers so they apply on both
            // sides.
            base.AddTriggers();

            //challenge:
            //after a citizen is destroyed, deal the 3 hero targets with the highest HP 1 fire damage
            if (IsGameChallenge)
            {
                // WasCardDestroyed excludes destructions that were prevented, so a citizen that
                // survives does not cause damage.
                Func<DestroyCardAction, bool> criteria = (DestroyCardAction d) => d.WasCardDestroyed && d.CardToDestroy.Card.IsCitizen;
                base.AddTrigger<DestroyCardAction>(criteria, ChallengeModeResponse, TriggerType.DealDamage, TriggerTiming.After);
            }

        }

        /// <summary>
        /// Side triggers are rebuilt for whichever side is up, so the flip responses below swap the
        /// whole rule set.
        /// </summary>
        public override void AddSideTriggers()
        {
            if (!Card.IsFlipped)
            {
                //start of turn:
                //if Citizen Dawn has not been flipped this game, and there are 5 or more Citizens in the villain trash, then flip Citizen Dawn's character card
                SideTriggers.Add(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, FlipToBackIfApplicableResponse, TriggerType.FlipCard));

                //at the end of Citizen Dawn's turn:
                SideTriggers.Add(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage));

                //(advanced)
                //all damage dealt by Citizens is increased by 1
                if (IsGameAdvanced)
                {
                    // Damage from non-card sources has no Card, so IsCard is checked first.
                    SideTriggers.Add(AddIncreaseDamageTrigger((DealDamageAction dealDamage) => dealDamage.DamageSource.IsCard && dealDamage.DamageSource.Card.IsCitizen, 1));
                }
            }
            else
            {
                //(upside down)
                //Citizen Dawn is immune to damage
                SideTriggers.Add(AddImmuneToDamageTrigger((DealDamageAction dealDamage) => dealDamage.Target == this.CharacterCard));
                //start of turn:
                //if there are at least H - 1 (advanced: H + 1) citizens in play, then Citizen Dawn's character card is flipped to the front side
                SideTriggers.Add(AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, FlipToFrontIfApplicableResponse, TriggerType.FlipCard));
                //end of turn:
                //(back)
                //play the top card of the villain deck
                SideTriggers.Add(AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, PlayTheTopCardOfTheVillainDeckResponse, TriggerType.PlayCard));
            }

            //both sides:
            //Citizen Dawn is defeated if destroyed
            AddDefeatedIfDestroyedTriggers(false);
        }

        /// <summary>
        /// With H heroes the damage is H - 2, so three heroes deal 1 and two heroes deal 0.
        /// </summary>
        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            //deal the hero target with the highest HP H - 2 energy damage
            IEnumerator coroutine = DealDamageToHighestHP(Card, 1, (Card c) => c.IsHero, H - 2, DamageType.Energy);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
        private IEnumerator FlipToBackIfApplicableResponse(PhaseChangeAction phaseChange)
        {
            // This counts citizens in the trash, not in the deck.
            int citizenDawnsInVillainDeck = TurnTaker.Trash.Cards.Where(delegate (Card card)
            {
                return card.IsCitizen;
            }).Count();
            bool wasCharacterCardFlippedEver = base.GameController.Game.Journal.WasCardFlippedThisGame(CharacterCard);
            // The journal check makes this flip happen at most once per game, even after she flips
            // back.
            if (citizenDawnsInVillainDeck >= 5 && !wasCharacterCardFlippedEver)
            {
                IEnumerator coroutine = GameController.SendMessageAction("Citizen Dawn merges with the power of the sun!", Priority.High, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                Log.Debug(LogName.Game, "Citizen Dawn merges with the power of the sun!");

                IEnumerator flipCoroutine = base.FlipCard(this);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(flipCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(flipCoroutine);
                    yield return null;
                }
            }
        }

        private IEnumerator FlipToFrontIfApplicableResponse(PhaseChangeAction phaseChange)
        {
            // FindCardsWhere is called with true, so every card in play is counted against the
            // threshold.
            int citizenDawnsInPlay = GameController.FindCardsWhere((Card card) => card.IsCitizen && card.IsInPlay, true).Count();
            // The advanced mode raises the bar, for example 4 heroes needs 5 citizens instead of
            // 3.
            int threshold = IsGameAdvanced ? H + 1 : H - 1;
            if (citizenDawnsInPlay >= threshold)
            {
                IEnumerator coroutine = GameController.SendMessageAction("Citizen Dawn merged with the sun for as long as she could. She returns to her normal form.", Priority.Low, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                Log.Debug(LogName.Game, "Citizen Dawn merged with the sun for as long as she could. She returns to her normal form.");

                IEnumerator flipCoroutine = base.FlipCard(this);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(flipCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(flipCoroutine);
                    yield return null;
                }
            }
        }

        private IEnumerator ChallengeModeResponse(DestroyCardAction destroy)
        {
            //challenge:
            //after a citizen is destroyed, deal the 3 hero targets with the highest HP 1 fire damage
            IEnumerator coroutine = DealDamageToHighestHP(Card, 1, (Card c) => c.IsHero, (Card c) => 1, DamageType.Fire, numberOfTargets: () => 3);
            if (UseUnityCoroutines)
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
