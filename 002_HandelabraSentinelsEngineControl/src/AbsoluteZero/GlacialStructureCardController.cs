/*
 * A power that draws three cards for the hero and then destroys this card itself.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class GlacialStructureCardController : CardController
    {
        public GlacialStructureCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Both enumerators are created here, but the draw runs to completion before the
            // destroy starts. The three cards are drawn before the power's own card is destroyed.
            IEnumerator drawE = this.DrawCards(this.HeroTurnTakerController, 3);
            IEnumerator destroyE = this.DestroyCard(base.Card);

            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(drawE);
                yield return this.GameController.StartCoroutine(destroyE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(drawE);
                this.GameController.ExhaustCoroutine(destroyE);
                yield return null;
            }

            yield break;
        }
    }
}
