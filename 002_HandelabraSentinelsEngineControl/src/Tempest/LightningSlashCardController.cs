/*
 * Plays a card that has the character card deal 5 lightning damage to a target selected through
 * SelectTargetAndDealDamage.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class LightningSlashCardController : CardController
    {
        public LightningSlashCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Unlike the hits in ChainLightningCardController, no extra filter or result list is
            // passed, so nothing narrows the choice and nothing is recorded.
            IEnumerator action = SelectTargetAndDealDamage(CharacterCard, 5, DamageType.Lightning, false, false);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(action);
            }
            else
            {
                this.GameController.ExhaustCoroutine(action);
                yield return null;
            }
            yield break;
        }
    }
}
