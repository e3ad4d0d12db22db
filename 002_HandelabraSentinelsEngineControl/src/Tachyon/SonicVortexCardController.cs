/*
 * Deals 3 sonic damage to a number of targets equal to the burst cards in this hero's trash. When
 * there are none, it posts a message instead.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Tachyon
{
    public class SonicVortexCardController : DamageBasedOnBurstInTrashCardController
    {
        public SonicVortexCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }
        public override IEnumerator Play()
        {
            // This is a Func rather than an int, so the trash is recounted each time it is called,
            // including when the damage helper below calls it.
            Func<int> targetCount = () => TurnTaker.Trash.Cards.Where(card => card.IsBurst).Count();
            // For example, 2 burst cards allow up to 2 targets, each taking 3 sonic damage, while
            // 0 burst cards send play to the else branch.
            if (targetCount() >= 1)
            {
                Log.Debug("Tachyon may select up to " + targetCount() + " targets.");

                Func<Card, int?> numeral = ((Card c) => 3);

                // Every chosen target takes a fixed 3, because numeral ignores its card argument.
                IEnumerator dealDamage = SelectTargetsAndDealDamage(this.CharacterCard, numeral, DamageType.Sonic, targetCount, false, new int?(0));
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(dealDamage);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(dealDamage);
                    yield return null;
                }
            }
            else
            {
                // With no burst cards, the player is told why nothing happened, and the same text
                // is written to the debug log.
                IEnumerator message = this.GameController.SendMessageAction("There were no burst cards in Tachyon's trash, so no targets could be dealt damage.", Priority.Medium, this.GetCardSource(null), null, false);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(message);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("There were no burst cards in Tachyon's trash, so no targets could be dealt damage.");
            }

        }
    }
}
