/*
 * Shared base for the Naturalist's cards: it defines the three form keys, reports which forms are
 * active and asks whether to use a form's effect. IsGazelle, IsRhinoceros and IsCrocodile each
 * pass their key to CanActivateEffect. ShouldActivateEffect returns its answer by appending to a
 * list the caller supplies.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using System.Linq;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TheNaturalist
{
	public abstract class NaturalistCardController : CardController
	{
		/// <summary>
		/// These strings serve both as effect keys passed to CanActivateEffect and as the text
		/// listed in the forms message.
		/// </summary>
		public const string CROCODILE = "{crocodile}";
		public const string GAZELLE = "{gazelle}";
		public const string RHINOCEROS = "{rhinoceros}";

		public NaturalistCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Lists forms in the fixed order gazelle, rhinoceros, crocodile, and gives a separate
			// message when none is active.
			Func<string> getFormsMessage = delegate()
			{
				List<string> activatedForms = new List<string>();

				if (IsGazelle) {
					activatedForms.Add(GAZELLE);
				}
				if (IsRhinoceros) {
					activatedForms.Add(RHINOCEROS);
				}
				if (IsCrocodile) {
					activatedForms.Add(CROCODILE);
				}

				int formCount = activatedForms.Count();

				if (formCount > 0) {
					return string.Concat(new object [] {
						TurnTaker.Name, "'s current ", formCount.ToString_SingularOrPlural("form", "forms"), ": ",
						activatedForms.ToCommaList() });
				} else {
					return string.Concat(TurnTaker.Name, " does not have any form cards in play.");
				}
			};
			base.SpecialStringMaker.ShowSpecialString(getFormsMessage, null, null);
		}

		public bool IsCrocodile {
			get {
				return CanActivateEffect(TurnTakerController, CROCODILE);
			}
		}

		public bool IsGazelle {
			get {
				return CanActivateEffect(TurnTakerController, GAZELLE);
			}
		}

		public bool IsRhinoceros {
			get {
				return CanActivateEffect(TurnTakerController, RHINOCEROS);
			}
		}

		protected IEnumerator ShouldActivateEffect(string effectKey, List<bool> storedResults)
		{
			// Any policy except Never skips the question and counts as yes, so both Always and
			// Smart activate automatically.
			if (ShouldAutoActivateEffects()) {
				storedResults.Add(true);
			}
			else {
				SelectionType? selectionType = null;
				if (effectKey == GAZELLE) {
					selectionType = SelectionType.ActivateGazelleEffect;
				}
				else if (effectKey == CROCODILE) {
					selectionType = SelectionType.ActivateCrocodileEffect;
				}
				else if (effectKey == RHINOCEROS) {
					selectionType = SelectionType.ActivateRhinocerosEffect;
				}

				// A key other than the three constants maps to no selection type and appends
				// nothing, leaving the caller's list empty.
				if (selectionType != null)
				{
					List<YesNoDecision> storedDecision = new List<YesNoDecision>();
					IEnumerator message = base.MakeYesNoDecision(DecisionMaker, selectionType.Value,
						false, null, storedDecision, null);
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(message);
					}
					else
					{
						base.GameController.ExhaustCoroutine(message);
						yield return null;
					}
					// Anything but a yes answer appends false, so exactly one value is added on
					// this path.
					if (DidPlayerAnswerYes(storedDecision))
					{
						storedResults.Add(true);
					}
					else
					{
						storedResults.Add(false);
					}
				}
			}
		}

		private bool ShouldAutoActivateEffects() {
			return GameController.PlayerPolicies.AutoActivateNaturalistEffects != AlwaysSmartNever.Never;
		}
	}
}
