/*
 * Runs one activatable ability of a card as a game action, but only when its controlling hero is
 * neither incapacitated nor out of game. Before the ability runs, the activation is logged and
 * journaled, the triggering card source is attached to the card, and a no-replacements limitation
 * is set or cleared. After the ability finishes, the limitation keyed to this action and the
 * associated source are removed again. The ability runs either as a Unity coroutine or, when Unity
 * coroutines are off, is exhausted synchronously before one null yield.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class ActivateAbilityAction : GameAction
    {
        public ActivateAbilityAction(GameController gameController, ActivatableAbility ability) : base(gameController)
        {
            ActivatableAbility = ability;
        }


        public ActivateAbilityAction(CardSource cardSource, ActivatableAbility ability) : this(cardSource.GameController, ability)
        {
            CardSource = cardSource;
        }

        public ActivatableAbility ActivatableAbility { get; set; }

        public override string ToString()
        {
            string turnTakerName = "Null";
            // A null turn taker controller is shown as "Null" instead of being dereferenced.
            if (ActivatableAbility.TurnTakerController != null)
            {
                turnTakerName = ActivatableAbility.TurnTakerController.Name;
            }
            return String.Format("[ActivateAbility: Source={0}, TurnTaker={1}, Ability={2}]", SourceString, turnTakerName, ActivatableAbility);
        }


        protected override IEnumerator DoActionOnSuccess()
        {
            //Don’t make hero character decks act when they are incapacitated
            if (ActivatableAbility.TurnTakerController != null && ActivatableAbility.TurnTakerController.IsHero && ActivatableAbility.TurnTakerController.ToHero().HeroTurnTaker.IsIncapacitatedOrOutOfGame == true)
            {

                Log.Debug(ActivatableAbility.TurnTakerController.Name + " is incapacitated and cannot activate text.");
                // The action ends before journaling, so a blocked ability leaves no activation
                // record.
                yield break;
            }

            Log.Debug(LogName.Game, string.Format("{0} activates the text on {1}.", ActivatableAbility.TurnTakerController != null ? ActivatableAbility.TurnTakerController.Name : "Null", ActivatableAbility.CardController.Card.Title));
            // The activation is recorded before the ability runs, so this journal entry comes
            // before any entries its effects add.
            GameController.Game.Journal.RecordActivateAbility(ActivatableAbility.CardController.Card, ActivatableAbility.AbilityKey, ActivatableAbility.Index, ActivatableAbility.TurnTakerController != null ? ActivatableAbility.TurnTakerController.TurnTaker : null, CardSource != null ? CardSource.Card : null);
            
            //Carry the ability's card source with the card, as we may want to know its original source when processing its triggers. 
            if (CardSource != null)
            {
                ActivatableAbility.CardController.AddAssociatedCardSource(CardSource);
            }

            // The limitation is set only when the activating controller is the card's own
            // controller ignoring replacements. For any other activator, a leftover NoReplacements
            // limitation is cleared instead.
            if (ActivatableAbility.TurnTakerController == ActivatableAbility.CardController.TurnTakerControllerWithoutReplacements)
            {
                ActivatableAbility.CardController.SetCardSourceLimitation(this, CardSource.Limitation.NoReplacements);
            }
            else
            {
                ActivatableAbility.CardController.RemoveCardSourceLimitation(CardSource.Limitation.NoReplacements);
            }

            IEnumerator abilityResponsesRoutine = ActivatableAbility.Method;
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(abilityResponsesRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(abilityResponsesRoutine);
                yield return null;
            }

            //finally, remove the ability's source from this card
            ActivatableAbility.CardController.RemoveCardSourceLimitation(this);
            ActivatableAbility.CardController.RemoveAssociatedCardSource(CardSource);

            yield break;
        }
    }
}
