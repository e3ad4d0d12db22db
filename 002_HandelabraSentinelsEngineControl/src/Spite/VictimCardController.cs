/*
 * Base for victim cards, giving each one the same destroyed response and a shared way to move
 * itself under the Safe House. When a victim is destroyed, Spite's character card regains H HP. If
 * the constructor flag was set, Spite first deals 2 psychic damage to hero character cards.
 * Subclasses call base.AddTriggers to keep that trigger, and call PutThisCardUnderSafeHouse when
 * their own condition is met.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
	public abstract class VictimCardController : CardController
	{
        /// <summary>
        /// Set once in the constructor; the subclasses shown pass nothing, so it stays false for
        /// them.
        /// </summary>
        private bool AlsoDealDamage { get; set; }


        /// <summary>
        /// Looked up on every access, through the card controller found under the SafeHouse
        /// identifier.
        /// </summary>
        protected Location UnderTheSafeHouse
        {
            get { return this.GameController.FindCardController("SafeHouse").Card.UnderLocation; }
        }
		public VictimCardController(Card card, TurnTakerController turnTakerController, bool alsoDealDamage = false)
			: base(card, turnTakerController)
		{
            AlsoDealDamage = alsoDealDamage;
        }

        public override IEnumerator Play()
        {
            yield break;
        }

        public override void AddTriggers()
        {
            AddWhenDestroyedTrigger(response: (action) => GainHPResponse(action), triggerType: TriggerType.GainHP);
        }

        private IEnumerator GainHPResponse(DestroyCardAction action)
        {
            if (AlsoDealDamage)
            {
                // The damage is dealt before the heal below.
                IEnumerator coroutine = base.DealDamage(CharacterCard, (Card c) => c.IsHeroCharacterCard, 2, DamageType.Psychic);

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }

            // With H = 4, Spite regains 4 HP for each destroyed victim.
            IEnumerator gainHPCoroutine = base.GainHP(CharacterCard, H);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(gainHPCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(gainHPCoroutine);
            }

            yield break;
        }

        protected IEnumerator PutThisCardUnderSafeHouse()
        {
            //put this card under Safe House

            IEnumerator coroutine = MoveCard(Card, UnderTheSafeHouse, false, false, false, true);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
        }
    }
}
