/*
 * This is the normal form's power and incapacitated abilities. The power draws two cards for
 * DecisionMaker. The incapacitated abilities each select a hero through DecisionMaker: index 0
 * plays a card, 1 uses a power, and 2 draws a card. Any other index falls through the switch and
 * does nothing.
 */
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
    public class SkyScraperNormalCharacterCardController : HeroCharacterCardController
    {
        public SkyScraperNormalCharacterCardController(Model.Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            //Draw two cards.
            IEnumerator coroutine = DrawCards(DecisionMaker, 2);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                // Play a card.
                case 0:
                    // The break sits inside both the Unity and non-Unity branches, so each case
                    // ends only after its coroutine has finished.
                    IEnumerator selectCor = SelectHeroToPlayCard(DecisionMaker, false, true);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(selectCor);
                        break;
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(selectCor);
                        yield return null;
                        break;
                    }

                // Use a power.
                case 1:
                    // DecisionMaker picks which hero uses a power, and that hero then chooses the
                    // power.
                    IEnumerator power = SelectHeroToUsePower(DecisionMaker, false, true, false, null, null, true, true);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(power);
                        break;
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(power);
                        yield return null;
                        break;
                    }
                    
                // Draw a card.
                case 2:
                    // DecisionMaker picks the hero who draws. The draw then finishes before the
                    // switch exits.
                    IEnumerator draw = SelectHeroToDrawCard(DecisionMaker, false, true);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(draw);
                        break;
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(draw);
                        yield return null;
                        break;
                    }
            }
            yield break;
        }
    }
}
