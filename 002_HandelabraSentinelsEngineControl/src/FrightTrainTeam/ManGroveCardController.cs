/*
 * At the end of its turn this card deals each hero target 1 melee damage. After that, Mangrove
 * regains 1 HP, but only when the hero with identifier NightMistCharacter is active in the game.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.FrightTrainTeam
{
    public class ManGroveCardController : CardController
    {
        public ManGroveCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the end of your turn, this card deals each hero target 1 melee damage.
            AddEndOfTurnTrigger(tt => tt == TurnTaker, p => DealDamageAndGainHPResponse(p), TriggerType.DealDamage);
        }

        // Deal 1 melee damage to each hero target.
        // "If Night Mist is in play, Mangrove gains 1 HP."
        private IEnumerator DealDamageAndGainHPResponse(PhaseChangeAction phaseChange)
        {
            // this.Card is the damage source, so effects keyed to this card apply rather than
            // those keyed to the villain character card.
            IEnumerator coroutine = DealDamage(this.Card, (Card c) => c.IsHero, 1, DamageType.Melee);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // The check comes after the damage, so the 1 HP gain happens even if no damage landed;
            // it heals this card, not the villain character.
            if (IsHeroActiveInThisGame("NightMistCharacter"))
            {
                coroutine = GainHP(this.Card, 1);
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
}
