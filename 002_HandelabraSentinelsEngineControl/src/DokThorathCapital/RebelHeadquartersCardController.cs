/*
 * Hero targets are immune to damage whose source is a civilian card. At the end of its owner's
 * turn, the top environment card is played only while civilian targets in play are outnumbered by
 * other environment targets in play.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.DokThorathCapital
{
    public class RebelHeadquartersCardController : CardController
    {
        public RebelHeadquartersCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddImmuneToDamageTrigger(dd => dd.Target.IsHero && dd.DamageSource.IsCard && dd.DamageSource.Card.IsCivilian);

            AddEndOfTurnTrigger(tt => tt == base.TurnTaker, PlayCardResponse, TriggerType.PlayCard);
        }

        private IEnumerator PlayCardResponse(PhaseChangeAction phaseChange)
        {
            // Strict comparison: for example, 2 civilian targets against 3 non-civilian
            // environment targets plays a card, while 3 against 3 does not.
            if (base.FindCardsWhere(c => c.IsCivilian && c.IsInPlay && c.IsTarget).Count()
                < base.FindCardsWhere(c => !c.IsCivilian && c.IsEnvironment && c.IsInPlay && c.IsTarget).Count())
            {
                //Perform the normal response of playing the top card.
                IEnumerator coroutine = PlayTheTopCardOfTheEnvironmentDeckWithMessageResponse(phaseChange);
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
            yield break;
        }
    }
}
