/*
 * Villain targets are immune to damage whose source is a Thorathian card. At the end of its
 * owner's turn, the top environment card is played only while Thorathian targets in play are
 * outnumbered by other environment targets in play.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.DokThorathCapital
{
    public class AuthorityZigguratCardController : CardController
    {
        public AuthorityZigguratCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddImmuneToDamageTrigger(dd => dd.Target.IsVillain && dd.DamageSource.IsCard && dd.DamageSource.Card.IsThorathian);

            AddEndOfTurnTrigger(tt => tt == base.TurnTaker, PlayCardResponse, TriggerType.PlayCard);
        }

        private IEnumerator PlayCardResponse(PhaseChangeAction phaseChange)
        {
            // The comparison is strict. For example, 1 Thorathian target against 2 non-Thorathian
            // environment targets plays a card, while 2 against 2 does not. The left count
            // includes Thorathian targets of any kind.
            if (base.FindCardsWhere(c => c.IsThorathian && c.IsInPlay && c.IsTarget).Count()
                < base.FindCardsWhere(c => !c.IsThorathian && c.IsEnvironment && c.IsInPlay && c.IsTarget).Count())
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
