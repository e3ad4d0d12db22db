/*
 * Runs one incapacitated ability of a hero: it logs the use, runs the ability by index on the
 * hero's incapacitation card controller, then records the use in the journal against that card and
 * index. The journal entry is written only after the ability's coroutine finishes.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class UseIncapacitatedAbilityAction : GameAction
    {
        public UseIncapacitatedAbilityAction(GameController gameController, IncapacitatedAbility ability)
            : base(gameController)
        {
            Ability = ability;
        }

        /// <summary>
        /// Sets Ability itself rather than chaining to the other constructor; the result is the
        /// same plus the card source.
        /// </summary>
        public UseIncapacitatedAbilityAction(CardSource cardSource, IncapacitatedAbility ability)
            : base(cardSource.GameController)
        {
            CardSource = cardSource;
            Ability = ability;
        }

        public IncapacitatedAbility Ability { get; set; }

        protected override IEnumerator DoActionOnSuccess()
        {
            Log.Debug(LogName.GameController, Ability.HeroTurnTakerController.Name + " uses the incapacitated ability \"" + Ability.Description + "\"");

            IEnumerator useIncapacitatedAbilityCoroutine = Ability.HeroTurnTakerController.IncapacitationCardController.UseIncapacitatedAbility(Ability.AbilityIndex);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(useIncapacitatedAbilityCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(useIncapacitatedAbilityCoroutine);
                yield return null;
            }
            // Reached after the ability completes on either coroutine path, so the journal shows a
            // finished use.
            GameController.Game.Journal.RecordUseIncapacitatedAbility(Ability.HeroTurnTakerController.IncapacitationCardController.Card, Ability.AbilityIndex);
        }
    }
}
