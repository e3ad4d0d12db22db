/*
 * Freedom Six version of Tachyon's hero character card. Its power makes every player draw a card.
 * Its three incapacitated abilities let one player draw, let one player play, or shuffle a chosen
 * hero's trash into their deck. Each step runs a library coroutine and waits for it, through the
 * engine under Unity or synchronously otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.Tachyon
{
    public class TachyonFreedomSixCharacterCardController : HeroCharacterCardController
    {
        public TachyonFreedomSixCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Indexes 0 to 2 map to draw, play and trash shuffle; any other index skips the switch and
        /// just yields null once.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    //One player may draw a card now.
                    IEnumerator drawCardE = base.SelectHeroToDrawCard(this.HeroTurnTakerController, false, true, false, null, null, null);
                    // Under Unity the draw is awaited as an engine coroutine; otherwise it runs to
                    // completion before a single null is yielded.
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(drawCardE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(drawCardE);
                        yield return null;
                    }
                    break;
                case 1:
                    //One player may play a card now.
                    IEnumerator playCardE = base.SelectHeroToPlayCard(this.HeroTurnTakerController, false, true, false, null, null, null, false, true);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(playCardE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(playCardE);
                        yield return null;
                    }
                    break;
                //Select a player and shuffle their trash into their deck.
                case 2:
                    // Only hero turn takers may be chosen here.
                    List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
                    // The chosen turn taker is written into storedResults, which is read once the
                    // selection coroutine ends.
                    IEnumerator select = SelectTurnTaker(this.HeroTurnTakerController, SelectionType.TurnTaker, storedResults, additionalCriteria: (TurnTaker tt) => tt.IsHero);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(select);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(select);
                        yield return null;
                    }
                    // Takes the turn taker from the first completed decision; if none was
                    // completed, the result is null and no shuffle happens.
                    TurnTaker selectedTurnTaker = storedResults.Where((SelectTurnTakerDecision d) => d.Completed).Select((SelectTurnTakerDecision d) => d.SelectedTurnTaker).FirstOrDefault();
                    if (selectedTurnTaker != null)
                    {
                        // Shuffles the chosen hero's trash into that same hero's deck, whichever
                        // player used the ability.
                        IEnumerator shuffle = ShuffleTrashIntoDeck(selectedTurnTaker);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(shuffle);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(shuffle);
                            yield return null;
                        }
                    }
                    break;
            }
            // Ends by yielding null once, even when a branch has already yielded.
            yield return null;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            //Each player draws a card.
            IEnumerator drawCardsE = EachPlayerDrawsACard((HeroTurnTaker tt) => true, false, true, null, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(drawCardsE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(drawCardsE);
                yield return null;
            }
            yield break;
        }
    }
}
