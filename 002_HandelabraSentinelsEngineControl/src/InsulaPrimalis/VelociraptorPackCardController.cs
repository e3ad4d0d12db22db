using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.InsulaPrimalis
{
    public class VelociraptorPackCardController : CardController
    {
        public VelociraptorPackCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows which target would be hit; lowest HP ties and the copy count are decided when
            // the attack runs.
            base.SpecialStringMaker.ShowNonEnvironmentTargetWithLowestHP(1, 1);
        }

        public override void AddTriggers()
        {
            //At the end of {TheDinosaurs}' turn: Velociraptor Pack deals the non-environment target with the lowest HP X melee damage, where X is 2 times the number of copies of Velociraptor Pack in play.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, AttackResponse, TriggerType.DealDamage);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        private IEnumerator AttackResponse(PhaseChangeAction phaseChange)
        {
            // Counts every copy in play with game text, this one included, so X is at least 2;
            // e.g. 3 packs in play give each 6 damage.
            int amount = 2 * (base.GameController.FindCardsWhere(c => c.Identifier == this.Card.Identifier && c.IsInPlayAndHasGameText, true).Count());
            // Environment targets are never chosen, and only one target is hit.
            IEnumerator coroutine = DealDamageToLowestHP(Card, 1, (Card c) => !c.IsEnvironment, amount, DamageType.Melee, false, false, null, 1);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield break;
        }



    }
}
