/*
 * Play hands control to the subclass's coroutine, either nesting it as a Unity coroutine or having
 * the game controller run it to its end at once, depending on UseUnityCoroutines.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    /// <summary>
    /// Base for this hero's one-shots: playing the card runs the subclass's ChronoRangerOneShotPlay.
    /// </summary>
    public abstract class ChronoRangerOneShotCardController : CardController
    {
        public ChronoRangerOneShotCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public abstract IEnumerator ChronoRangerOneShotPlay();

        public override IEnumerator Play()
        {
            IEnumerator coroutine = ChronoRangerOneShotPlay();
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                // In this branch the whole subclass play has finished before the single yield.
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
