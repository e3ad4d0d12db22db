/*
 * A one-shot card that lets a hero use a power, and makes any damage that power deals irreducible.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Parse
{
    public class BetweenTheLinesCardController : CardController
    {
        public BetweenTheLinesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The lambda is applied to each damage action the chosen power produces, adding an
            // irreducible trigger for that damage.
            IEnumerator modifyDamageViaSelectOngoingWithGameText = SelectHeroToUsePowerAndModifyIfDealsDamage(DecisionMaker, dd => AddMakeDamageIrreducibleTrigger(dd));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(modifyDamageViaSelectOngoingWithGameText);
            }
            else
            {
                GameController.ExhaustCoroutine(modifyDamageViaSelectOngoingWithGameText);
            }
        }
    }
}
