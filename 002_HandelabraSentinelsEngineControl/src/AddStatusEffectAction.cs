using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
	/// <summary>
	/// An action that adds a <see cref="StatusEffect"/> to the <see cref="StatusEffectManager"/>.
	/// </summary>
	public class AddStatusEffectAction : GameAction
	{
		public AddStatusEffectAction(GameController gameController, Model.StatusEffect effect, bool showMessage)
			: base(gameController)
		{
			StatusEffect = effect;
			ShowMessage = showMessage;
		}

		/// <summary>
		/// Sets CardSource after the chained constructor so the action is attributed to that card.
		/// </summary>
		public AddStatusEffectAction(CardSource cardSource, Model.StatusEffect effect, bool showMessage)
			: this(cardSource.GameController, effect, showMessage)
		{
			CardSource = cardSource;
		}

		/// <summary>
		/// The <see cref="StatusEffect"/> to add to the <see cref="StatusEffectManager"/>.
		/// </summary>
		public Model.StatusEffect StatusEffect { get; private set; }
		public bool ShowMessage { get; private set; }

		protected override IEnumerator DoActionOnSuccess()
		{
			// Each branch yields once, so the action always takes one step for the caller whether
			// it runs as a Unity coroutine or is exhausted inline.
			IEnumerator addStatusEffectRoutine = GameController.StatusEffectManager.AddStatusEffect(StatusEffect, ShowMessage, CardSource);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(addStatusEffectRoutine);
			}
			else
			{
				GameController.ExhaustCoroutine(addStatusEffectRoutine);
				yield return null;
			}
		}
	}
}
