/*
 * Runs each game action through the registered triggers, one trigger category at a time in a fixed
 * order. AddTrigger files every trigger into per-TriggerType lists. BeforeAction and AfterAction
 * hand the action to ResolveAction. For damage that is about to be dealt, ResolveAction first runs
 * a redirect loop on pretend copies to settle the final target, amount and type. ApplyTriggers
 * then walks ResolutionOrder, collects the applicable triggers in each category, and either picks
 * one directly, replays a stored choice or asks a player when the order is ambiguous. Removal has
 * two steps: MarkForRemoval queues a trigger and RemoveTriggersMarkedForRemoval purges the queue.
 * Every nested coroutine runs through StartCoroutine or ExhaustCoroutine, depending on
 * UseUnityCoroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
	/// <summary>
	/// Owns every live trigger for one GameController, together with the per-action bookkeeping
	/// used while triggers resolve: used redirects, pending removals, inhibitors and damage preview
	/// results.
	/// </summary>
	public class TriggerManager
	{
		private List<DamagePreviewResult> _damagePreviewResultList;
		public List<DamagePreviewResult> DamagePreviewResultList
		{
			get
			{
				return this._damagePreviewResultList;
			}
			// Assigning appends a fresh DamagePreviewResult to the list passed in and points the
			// current index at element 0. The caller's list is therefore changed, and a null value
			// throws on the Add call.
			set
			{
				this._damagePreviewResultList = value;
				this._damagePreviewResultList.Add(new DamagePreviewResult());
				this._damagePreviewIndex = 0;
			}
		}

		/// <summary>
		/// Returns the element at _damagePreviewIndex. In this class that index is only ever set to
		/// 0, so this is the first element of the list. Reading it before DamagePreviewResultList
		/// has been assigned throws.
		/// </summary>
		public DamagePreviewResult CurrentDamagePreviewResult
		{
			get
			{
				return this.DamagePreviewResultList.ElementAt(this._damagePreviewIndex);
			}
		}

		private int _damagePreviewIndex;

		/// <summary>
		/// ApplyTriggers resolves categories from first to last in this order. AddTrigger scans it
		/// from last to first, so a trigger carrying several listed types is filed under the one
		/// listed latest. For example, a trigger with both IncreaseDamage and ReduceDamage goes in
		/// the ReduceDamage list. RedirectDamage is not listed here, so ApplyTriggers never walks
		/// that list; it is only read by the redirect loop in ResolveAction.
		/// </summary>
		private List<TriggerType> ResolutionOrder = new List<TriggerType>
		{
			TriggerType.FirstTrigger,
			TriggerType.CancelAction,
			TriggerType.PretendGameOver,
			TriggerType.ShowMessage,
			TriggerType.RemoveTrigger,
			TriggerType.AddTrigger,
			TriggerType.ChangePhaseOrder,
			TriggerType.AddStatusEffectToDamage,
			TriggerType.ChangeDamageType,
			TriggerType.MakeDamageIrreducible,
			TriggerType.ImmuneToDamage,
			TriggerType.MakeDamageUnincreasable,
			TriggerType.IncreaseDamage,
			TriggerType.ModifyDamageAmount,
			TriggerType.ReduceDamage,
			TriggerType.ReduceDamageLimited,
			TriggerType.ReduceDamageOneUse,
			TriggerType.Hidden,
			TriggerType.Other,
			TriggerType.WouldBeDealtDamage,
			TriggerType.WouldGainHP,
			TriggerType.ChangeTriggerCriteria
		};

		/// <summary>
		/// For a DealDamageAction, each category is applied twice: first to triggers whose
		/// ActionDescriptions include DamageTaken, then to those that match Unspecified. Any other
		/// action type gets a single Unspecified pass.
		/// </summary>
		private Dictionary<Type, List<ActionDescription>> ActionResolutionOrder = new Dictionary<Type, List<ActionDescription>>
		{
			{
				typeof(DealDamageAction),
				new List<ActionDescription>
				{
					ActionDescription.DamageTaken,
					ActionDescription.Unspecified
				}
			}
		};

		/// <summary>
		/// Triggers queued for removal. Until RemoveTriggersMarkedForRemoval purges them,
		/// FindTriggersWhere, IsTriggerApplicableToSituation and IsPermittableRedirectTrigger all
		/// skip them.
		/// </summary>
		private List<ITrigger> _removeUs = new List<ITrigger>();

		/// <summary>
		/// One list per TriggerType value, all created by the constructor, so indexing by any enum
		/// value always finds a key. A trigger that has WouldBeDealtDamage but not RedirectDamage
		/// ends up in two lists: the RedirectDamage list and the list its ResolutionOrder scan
		/// picks.
		/// </summary>
		private Dictionary<TriggerType, List<ITrigger>> _triggers = new Dictionary<TriggerType, List<ITrigger>>();

		/// <summary>
		/// Redirect triggers already applied during the current damage's redirect loop.
		/// IsPermittableRedirectTrigger excludes them outside preview, so each redirect is applied
		/// at most once per damage.
		/// </summary>
		private List<ITrigger> _usedRedirects = new List<ITrigger>();

		/// <summary>
		/// Preview counterpart of _usedRedirects. It is consulted in preview mode and cleared at
		/// the end of every redirect loop, so a preview never uses up a real redirect.
		/// </summary>
		private List<ITrigger> _usedRedirectsPreview = new List<ITrigger>();

		public TriggerManager(GameController gameController)
		{
			this.GameController = gameController;
			// Creates one empty list per enum value, so AddTrigger, RemoveTrigger and
			// ApplyTriggers can index _triggers without checking for a key.
			foreach (TriggerType triggerType in Enum.GetValues(typeof(TriggerType)).Cast<TriggerType>())
			{
				this._triggers.Add(triggerType, new List<ITrigger>());
			}
			this._inhibitedTriggers = new List<Func<ITrigger, bool>>();
		}

		/// <summary>
		/// Custom accessors that combine delegates into OnTriggerAddedInvoker. ApplyTriggers
		/// subscribes only while a chosen trigger runs, to catch triggers that trigger creates.
		/// </summary>
		public event Action<ITrigger> OnTriggerAdded
		{
			add
			{
				this.OnTriggerAddedInvoker = (Action<ITrigger>)Delegate.Combine(this.OnTriggerAddedInvoker, value);
			}
			remove
			{
				this.OnTriggerAddedInvoker = (Action<ITrigger>)Delegate.Remove(this.OnTriggerAddedInvoker, value);
			}
		}

		public bool UseUnityCoroutines
		{
			get
			{
				return this.GameController.UseUnityCoroutines;
			}
		}

		/// <summary>
		/// Set when a change-damage-type choice is made in ApplyTriggers. Cleared after a
		/// successful redirect and at the end of resolving any DealDamageAction.
		/// </summary>
		public DamageType? MostRecentlySelectedDamageType { get; set; }

		private GameController GameController { get; set; }

		private Action<ITrigger> OnTriggerAddedInvoker;

		public void AddTrigger(ITrigger trigger)
		{
			bool isFiled = false;
			TriggerType? nullableTriggerCategory = null;
			// Triggers with WouldBeDealtDamage are placed in the RedirectDamage list so the
			// redirect loop in ResolveAction considers them as candidates. Only a true
			// RedirectDamage trigger sets isFiled and skips the ResolutionOrder scan.
			if (trigger.Types.Contains(TriggerType.RedirectDamage) || trigger.Types.Contains(TriggerType.WouldBeDealtDamage))
			{
				nullableTriggerCategory = new TriggerType?(TriggerType.RedirectDamage);
				this._triggers[nullableTriggerCategory.Value].Add(trigger);
				if (trigger.Types.Contains(nullableTriggerCategory.Value))
				{
					isFiled = true;
				}
			}
			// Skipped when the trigger was already filed as a true redirect. Otherwise the first
			// match found from the end of ResolutionOrder wins, and the trigger is filed in that
			// one category only.
			for (int i = this.ResolutionOrder.Count - 1; i >= 0 && !isFiled; i--)
			{
				TriggerType triggerType = this.ResolutionOrder[i];
				if (trigger.Types.Contains(triggerType))
				{
					nullableTriggerCategory = new TriggerType?(triggerType);
					this._triggers[nullableTriggerCategory.Value].Add(trigger);
					isFiled = true;
				}
			}
			// Falls back to Other when none of the trigger's types appear in ResolutionOrder, so
			// every trigger is filed somewhere.
			if (!isFiled)
			{
				nullableTriggerCategory = new TriggerType?(TriggerType.Other);
				this._triggers[nullableTriggerCategory.Value].Add(trigger);
			}
			// Listeners are notified only after filing, because the ApplyTriggers listener calls
			// FindIndexTriggerType, which needs to find the trigger in its list.
			if (this.OnTriggerAddedInvoker != null)
			{
				this.OnTriggerAddedInvoker(trigger);
			}
		}

		/// <summary>
		/// Typed convenience overload that forwards to the ITrigger version with no extra handling.
		/// </summary>
		public void AddTrigger<T>(Trigger<T> trigger) where T : GameAction
		{
			this.AddTrigger((ITrigger)trigger);
		}

		/// <summary>
		/// Resolves triggers with After timing. Without Unity coroutines, the whole resolution runs
		/// synchronously inside ExhaustCoroutine and this method then yields null once.
		/// </summary>
		public IEnumerator AfterAction(GameAction action)
		{
			Log.Debug(LogName.Controller, "TriggerManager.AfterAction: " + action);
			IEnumerator resolveE = this.ResolveAction(action, TriggerTiming.After);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(resolveE);
			}
			else
			{
				this.GameController.ExhaustCoroutine(resolveE);
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// Same as AfterAction with Before timing, which is the only timing that runs the damage
		/// redirect loop in ResolveAction.
		/// </summary>
		public IEnumerator BeforeAction(GameAction action)
		{
			Log.Debug(LogName.Controller, "TriggerManager.BeforeAction: " + action);
			IEnumerator resolveE = this.ResolveAction(action, TriggerTiming.Before);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(resolveE);
			}
			else
			{
				this.GameController.ExhaustCoroutine(resolveE);
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// Logs every filed trigger, numbered across all categories and ordered by play index
		/// within each category. Triggers queued for removal are tagged, and they are printed only
		/// when includingRemoved is true.
		/// </summary>
		public void DEBUG_PrintTriggers(bool includingRemoved)
		{
			int index = 1;
			foreach (TriggerType triggerType in this._triggers.Keys)
			{
				List<ITrigger> triggerList = this._triggers[triggerType].OrderBy((ITrigger t) => t.CardSource.Card.PlayIndex).ToList();
				for (int j = 0; j < triggerList.Count; j++)
				{
					ITrigger trigger = triggerList[j];
					bool removing = this._removeUs.Contains(trigger);
					string moreInfo = "";
					if (removing)
					{
						moreInfo = " (To Remove)";
					}
					if (!removing || includingRemoved)
					{
						Log.Debug(index + ". [" + triggerType + "] " + trigger.ToString() + moreInfo);
						index++;
					}
				}
			}
		}

		/// <summary>
		/// Builds the result eagerly and leaves out triggers queued for removal. A trigger filed in
		/// two lists, as described at AddTrigger, can appear twice.
		/// </summary>
		public IEnumerable<ITrigger> FindTriggersWhere(Func<ITrigger, bool> criteria)
		{
			List<ITrigger> triggers = new List<ITrigger>();
			foreach (TriggerType triggerType in this._triggers.Keys)
			{
				triggers.AddRange(from trigger in this._triggers[triggerType]
				where criteria(trigger) && !this.IsMarkedForRemoval(trigger)
				select trigger);
			}
			return triggers;
		}

		/// <summary>
		/// Out-of-play triggers are kept unless includingOutOfPlay is set. Associated triggers are
		/// queued along with the trigger whatever their own out-of-play flag. Nothing leaves a list
		/// until RemoveTriggersMarkedForRemoval runs.
		/// </summary>
		public void MarkForRemoval(ITrigger trigger, bool includingOutOfPlay)
		{
			if (!includingOutOfPlay && trigger.IsOutOfPlayTrigger)
			{
				return;
			}
			this._removeUs.Add(trigger);
			this._removeUs.AddRange(trigger.AssociatedTriggers);
		}

		/// <summary>
		/// Only appends to _removeUs while iterating, so the filed lists are not modified during
		/// the enumeration.
		/// </summary>
		public void MarkForRemoval(Func<ITrigger, bool> criteria, bool includingOutOfPlay)
		{
			foreach (List<ITrigger> triggerList in this._triggers.Values)
			{
				foreach (ITrigger trigger in triggerList)
				{
					if (criteria(trigger))
					{
						this.MarkForRemoval(trigger, includingOutOfPlay);
					}
				}
			}
		}

		/// <summary>
		/// Purges every queued trigger from all category lists, then starts a new empty queue.
		/// </summary>
		public void RemoveTriggersMarkedForRemoval()
		{
			foreach (ITrigger remove in this._removeUs)
			{
				this.RemoveTrigger(remove);
			}
			this._removeUs = new List<ITrigger>();
		}

		/// <summary>
		/// For a Before DealDamageAction, this first loops over pretend copies of the damage to
		/// settle redirects and collect the decisions made along the way, then applies all triggers
		/// to the real action. Other actions and timings go straight to ApplyTriggers, except that
		/// in preview mode most actions skip it.
		/// </summary>
		public IEnumerator ResolveAction(GameAction action, TriggerTiming timing)
		{
			string pretendText = (!this.GameController.PretendMode) ? "Real" : "Pretend";
			Log.Debug(LogName.Controller, "TriggerManager.ResolveAction (" + pretendText + "): " + action + ", timing: " + timing);
			Log.Debug(LogName.CoroutineGraph, "TriggerManager.ResolveAction (" + pretendText + "): " + action + ", timing: " + timing);
			// Shared by the redirect loop and the final ApplyTriggers call, so a choice made
			// during a pretend pass is replayed instead of being asked again.
			List<PreMadeDecision<ITrigger>> preMadeDecisions = new List<PreMadeDecision<ITrigger>>();
			if (action is DealDamageAction && timing == TriggerTiming.Before && !this.GameController.IsGameOver)
			{
				DealDamageAction realDealDamageAction = (DealDamageAction)action;
				bool resolvedTarget = false;
				DealDamageAction pretendAction = null;
				// Each pass copies the real action into a pretend action and applies all Before
				// triggers to it in pretend mode. It then looks for one redirect to apply. The
				// loop ends when no redirect applies, when one fails, or when the game ends.
				while (!resolvedTarget && !this.GameController.IsGameOver)
				{
					pretendAction = new DealDamageAction(realDealDamageAction);
					pretendAction.IsPretend = true;
					Log.Debug(LogName.Model, "\tEntered redirect loop for DealDamageAction: " + pretendAction.ToString());
					this.GameController.SetPretendMode(true);
					// Passes false for includeWouldBeDealtDamage, so WouldBeDealtDamage triggers
					// act only as redirect candidates during these pretend passes.
					IEnumerator applyE = this.ApplyTriggers(preMadeDecisions, pretendAction, TriggerTiming.Before, false);
					if (this.UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(applyE);
					}
					else
					{
						this.GameController.ExhaustCoroutine(applyE);
						yield return null;
					}
					Log.Debug(LogName.Model, "ShouldContinueToApplyTriggers: " + this.ShouldContinueToApplyTriggers(pretendAction, TriggerType.RedirectDamage) + " pretendAction.Amount > 0: " + (pretendAction.Amount > 0));
					// Redirects are sought only while the damage can still be dealt and its
					// pretend amount is above zero. Damage reduced to 0 by the pretend pass ends
					// the loop.
					if (this.ShouldContinueToApplyTriggers(pretendAction, TriggerType.RedirectDamage) && pretendAction.Amount > 0)
					{
						Log.Debug(LogName.Model, "Continuing to apply redirects.");
						// Redirect criteria are tested against a copy of the modified pretend
						// damage, not against the unmodified real action.
						DealDamageAction redirect = new DealDamageAction(pretendAction);
						if (this._triggers[TriggerType.RedirectDamage].Count > 0)
						{
							bool redirected = false;
							ITrigger selectedRedirect = null;
							List<ITrigger> possibleRedirects = new List<ITrigger>();
							// Candidates are considered in play order, so the earliest-played
							// permitted redirect is first whenever no choice is needed.
							foreach (ITrigger trigger in from t in this._triggers[TriggerType.RedirectDamage]
							orderby t.CardSource.Card.PlayIndex
							select t)
							{
								if (this.IsPermittableRedirectTrigger(pretendAction, trigger) && trigger.DoesMatchTypeAndCriteria(redirect))
								{
									possibleRedirects.Add(trigger);
								}
							}
							Log.Debug(LogName.Model, string.Concat(new object[]
							{
								"Redirects that apply: ",
								possibleRedirects.Count<ITrigger>(),
								": ",
								(from r in possibleRedirects
								select r.CardSource.Card.Title).ToCommaList(false, false, null, null)
							}));
							// With zero candidates the target is settled. With exactly one, it is
							// taken without asking. With several, IsResolutionAmbiguous decides
							// whether a player must choose.
							if (possibleRedirects.Count<ITrigger>() == 0)
							{
								resolvedTarget = true;
							}
							else if (possibleRedirects.Count<ITrigger>() == 1)
							{
								selectedRedirect = possibleRedirects.FirstOrDefault<ITrigger>();
							}
							else if (possibleRedirects.Count<ITrigger>() > 1)
							{
								List<bool> storedResultsRedirect = new List<bool>
								{
									false
								};
								// A one-element list carries the result out, because an iterator
								// method cannot have out parameters.
								IEnumerator resultE = this.IsResolutionAmbiguous(possibleRedirects, this._usedRedirects, TriggerType.RedirectDamage, redirect, storedResultsRedirect);
								if (this.UseUnityCoroutines)
								{
									yield return this.GameController.StartCoroutine(resultE);
								}
								else
								{
									this.GameController.ExhaustCoroutine(resultE);
									yield return null;
								}
								bool isAmbiguous = storedResultsRedirect.First<bool>();
								Log.Debug(LogName.Model, "IsResolutionAmbiguous: " + isAmbiguous);
								if (isAmbiguous)
								{
									List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
									SelectionType selectionType = SelectionType.RedirectDamage;
									// The prompt is labelled as a redirect only when every
									// candidate is a true redirect. Any mix with
									// WouldBeDealtDamage triggers is shown as a general ambiguous
									// decision.
									if (!possibleRedirects.All((ITrigger t) => t.Types.Contains(TriggerType.RedirectDamage)))
									{
										selectionType = SelectionType.AmbiguousDecision;
									}
									if (this.HasDecisionAlreadyBeenMade(preMadeDecisions, possibleRedirects))
									{
										selectedRedirect = this.GetPreviouslyMadeDecision(preMadeDecisions, possibleRedirects);
									}
									else
									{
										IEnumerator notaRE = this.GameController.SelectCardAndStoreResults(action.DecisionMaker, SelectionType.AmbiguousDecision, (from trigger in possibleRedirects
										select this.FindCardSource(trigger).Card).ToList<Card>(), storedResults, false, false, null, null, null, new SelectionType?(selectionType), null, false, null);
										if (this.UseUnityCoroutines)
										{
											yield return this.GameController.StartCoroutine(notaRE);
										}
										else
										{
											this.GameController.ExhaustCoroutine(notaRE);
											yield return null;
										}
										// If no card was picked, selectedRedirect stays null. The
										// null choice is still recorded, but
										// GetPreviouslyMadeDecision never replays it, because it
										// requires the selected trigger to be among the choices.
										if (storedResults.Count<SelectCardDecision>() > 0 && storedResults.First<SelectCardDecision>().SelectedCard != null)
										{
											selectedRedirect = (from trigger in possibleRedirects
											where this.FindCardSource(trigger).Card == storedResults.FirstOrDefault<SelectCardDecision>().SelectedCard
											select trigger).First<ITrigger>();
										}
										this.AddDecisionMade(TriggerType.RedirectDamage, preMadeDecisions, possibleRedirects, selectedRedirect, PreMadeDecision<ITrigger>.DecisionOrder.First);
									}
								}
								else
								{
									// When the order does not matter, the earliest-played
									// candidate is applied.
									selectedRedirect = possibleRedirects.First<ITrigger>();
								}
							}
							if (selectedRedirect != null)
							{
								Log.Debug(LogName.Model, "Redirect of " + selectedRedirect.CardSource.Card.Title + " has been selected. Adding it to used redirects.");
								// Outside preview, the redirect is marked as used for real. In
								// preview only the preview list records it, so a preview does not
								// use up the redirect.
								if (!this.GameController.PreviewMode)
								{
									this._usedRedirects.Add(selectedRedirect);
								}
								this._usedRedirectsPreview.Add(selectedRedirect);
								// Taken out of the candidate list so the check further down can
								// tell whether other candidates remain.
								possibleRedirects.Remove(selectedRedirect);
								bool isRedirect = selectedRedirect.Types.Contains(TriggerType.RedirectDamage);
								// A true redirect runs with pretend mode off so its effect is
								// real. A WouldBeDealtDamage-only candidate still runs in pretend
								// mode.
								if (isRedirect)
								{
									this.GameController.SetPretendMode(false);
								}
								IEnumerator actionPerformedE = this.NotifyTrigger(selectedRedirect, redirect);
								if (this.UseUnityCoroutines)
								{
									yield return this.GameController.StartCoroutine(actionPerformedE);
								}
								else
								{
									this.GameController.ExhaustCoroutine(actionPerformedE);
									yield return null;
								}
								if (isRedirect && redirect.IsSuccessful)
								{
									// Values are carried forward when the target changed, or in
									// real mode even if the target stayed the same.
									bool redirectedToNewCard = redirect.Target != pretendAction.Target;
									if (redirectedToNewCard || this.GameController.RealMode)
									{
										// Adds up the AdjustDamageAmountAction adjustments
										// recorded on the redirect copy. The new amount is the
										// real base amount plus this sum. For example, a real
										// amount of 3 with adjustments of +1 and -2 gives 3 + (-1)
										// = 2.
										int sum = (from dm in redirect.DamageModifiers
										where dm is AdjustDamageAmountAction
										select (dm as AdjustDamageAmountAction).AdjustmentAmount).Sum();
										Log.Debug(LogName.Model, "Damage amount delta is: " + sum);
										DamageType type;
										// The redirect's damage type wins when it differs from the
										// pretend one. Irreducibility likewise takes the
										// redirect's value when it differs, and otherwise reverts
										// to the real action's value rather than the pretend one.
										if (pretendAction.DamageType != redirect.DamageType)
										{
											type = redirect.DamageType;
										}
										else
										{
											type = pretendAction.DamageType;
										}
										bool irreducible;
										if (pretendAction.IsIrreducible != redirect.IsIrreducible)
										{
											irreducible = redirect.IsIrreducible;
										}
										else
										{
											irreducible = realDealDamageAction.IsIrreducible;
										}
										pretendAction.Amount = realDealDamageAction.Amount + sum;
										Log.Debug(LogName.Model, "Amount is now: " + pretendAction.Amount);
										pretendAction.DamageType = type;
										pretendAction.IsIrreducible = irreducible;
										// Forgets the earlier damage type choice and any stored
										// ChangeDamageType decisions, so the next pass against the
										// new target asks again.
										this.MostRecentlySelectedDamageType = null;
										preMadeDecisions.RemoveAll((PreMadeDecision<ITrigger> d) => d.TriggerType == TriggerType.ChangeDamageType);
										Log.Debug(LogName.Model, "Original damage: " + realDealDamageAction);
										Log.Debug(LogName.Model, "A redirect occurred from " + pretendAction + " to " + redirect);
										pretendAction.Target = redirect.Target;
										pretendAction.NumberOfTimesRedirected++;
										Log.Debug(LogName.Model, "A redirect did occur, setting 'redirected' to true. Values copied: " + realDealDamageAction);
										if (redirectedToNewCard)
										{
											redirected = true;
										}
									}
									else
									{
										Log.Debug(LogName.Model, "No redirect occurred.");
									}
									// The real action takes the pretend values on every successful
									// redirect, including the case where neither branch above
									// changed anything. Only RedirectDamageAction modifiers from
									// the redirect copy are attached to it.
									realDealDamageAction.CopyValuesFrom(pretendAction);
									foreach (ModifyDealDamageAction modifier in redirect.DamageModifiers)
									{
										if (modifier is RedirectDamageAction)
										{
											realDealDamageAction.AddDamageModifier(modifier);
										}
									}
								}
								else
								{
									// Reached when a non-redirect candidate was chosen or the
									// redirect failed, and either case ends the loop. In preview,
									// the pretend amount becomes the redirect's amount on success,
									// or 0 otherwise.
									Log.Debug(LogName.Model, "Damage was attempted but not successful.");
									resolvedTarget = true;
									if (this.GameController.PreviewMode)
									{
										if (redirect.IsSuccessful)
										{
											pretendAction.Amount = redirect.Amount;
										}
										else
										{
											pretendAction.Amount = 0;
										}
									}
								}
							}
							if (!redirected)
							{
								// When the target did not move, the loop ends if no candidates are
								// left or in preview. Otherwise it runs again so the remaining
								// unused candidates can be offered.
								if (possibleRedirects.Count<ITrigger>() == 0 || this.GameController.PreviewMode)
								{
									Log.Debug(LogName.Model, "Target has been resolved.");
									resolvedTarget = true;
								}
							}
							selectedRedirect = null;
						}
						else
						{
							Log.Debug(LogName.Model, "Target has been resolved.");
							resolvedTarget = true;
						}
					}
					else
					{
						Log.Debug(LogName.Model, "Target has been resolved.");
						resolvedTarget = true;
					}
				}
				// After the loop, pretend mode is switched off. The used-redirect lists are
				// cleared so the next damage starts fresh; the real list is cleared only outside
				// preview.
				this.GameController.SetPretendMode(false);
				if (!this.GameController.PreviewMode)
				{
					Log.Debug(LogName.Model, "Reset used redirect triggers list.");
					this._usedRedirects = new List<ITrigger>();
				}
				this._usedRedirectsPreview = new List<ITrigger>();
				// In preview the original action takes the settled pretend values, so the preview
				// shows the final target and amount.
				if (this.GameController.PreviewMode)
				{
					((DealDamageAction)action).CopyValuesFrom(pretendAction);
				}
				else
				{
					action = realDealDamageAction;
				}
			}
			// Real resolution always applies triggers. In preview, triggers are applied only when
			// pretend mode is off and the action is a redirect decision or a RedirectDamageAction.
			bool onlyResolveRealTriggers = !this.GameController.PreviewMode;
			if (this.GameController.PreviewMode && !this.GameController.PretendMode)
			{
				if ((action.IsDecisionAction && (action as MakeDecisionAction).Decision.IsRedirectDecision) || action is RedirectDamageAction)
				{
					onlyResolveRealTriggers = true;
				}
			}
			if (onlyResolveRealTriggers)
			{
				// This call includes WouldBeDealtDamage triggers and reuses the decisions
				// collected by the redirect loop.
				IEnumerator applyT = this.ApplyTriggers(preMadeDecisions, action, timing, true);
				if (this.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(applyT);
				}
				else
				{
					this.GameController.ExhaustCoroutine(applyT);
					yield return null;
				}
			}
			Log.Debug(LogName.CoroutineGraph, "TriggerManager.ResolveTrigger END");
			if (action is DealDamageAction)
			{
				// Clears the damage type chosen during this damage, so it does not leak into the
				// next damage.
				this.MostRecentlySelectedDamageType = null;
			}
			yield break;
		}

		/// <summary>
		/// Copies the choices into a new list because callers keep changing theirs; for example,
		/// ResolveAction removes the selected redirect right after recording the decision.
		/// </summary>
		private void AddDecisionMade(TriggerType type, List<PreMadeDecision<ITrigger>> preMadeDecisions, IEnumerable<ITrigger> choices, ITrigger chosen, PreMadeDecision<ITrigger>.DecisionOrder order)
		{
			List<ITrigger> memory = new List<ITrigger>();
			memory.AddRange(choices);
			preMadeDecisions.Add(new PreMadeDecision<ITrigger>(type, memory, chosen, order));
		}

		/// <summary>
		/// Works through ResolutionOrder category by category, and within each category through
		/// every action description pass. In each round it gathers the applicable triggers, keeps
		/// the best priority, picks one, runs it and marks it used. A category ends when nothing
		/// applies or ShouldContinueToApplyTriggers says to stop.
		/// </summary>
		private IEnumerator ApplyTriggers(List<PreMadeDecision<ITrigger>> preMadeDecisions, GameAction action, TriggerTiming timing, bool includeWouldBeDealtDamage)
		{
			string pretendText = (!this.GameController.PretendMode) ? "Real" : "Pretend";
			Log.Debug(LogName.Controller, "TriggerManager.ApplyTriggers (" + pretendText + "): " + action + ", timing: " + timing);
			Log.Debug(LogName.CoroutineGraph, "TriggerManager.ApplyTriggers (" + pretendText + "): " + action + ", timing: " + timing);
			List<ITrigger> addedTriggers = new List<ITrigger>();
			int index = 0;
			// A real game over stops every remaining category.
			while (index < this.ResolutionOrder.Count && !this.GameController.IsRealGameOver)
			{
				TriggerType type = this.ResolutionOrder[index];
				// Holds the play index of the last trigger applied in this category. For a
				// PhaseChangeAction, it limits later rounds to triggers played at or after that
				// one. It is reset before each new category.
				int? triggerPlayIndex = null;
				bool resolve = true;
				// While a pretend game over is in effect, only the PretendGameOver category runs.
				// Otherwise that category is skipped.
				if (type == TriggerType.PretendGameOver && !this.GameController.IsPretendGameOver)
				{
					resolve = false;
				}
				else if (type != TriggerType.PretendGameOver && this.GameController.IsPretendGameOver)
				{
					resolve = false;
				}
				if (resolve)
				{
					List<ActionDescription> actionTypes = new List<ActionDescription>();
					if (this.ActionResolutionOrder.ContainsKey(action.GetType()))
					{
						actionTypes = this.ActionResolutionOrder[action.GetType()];
					}
					else
					{
						actionTypes.Add(ActionDescription.Unspecified);
					}
					int actionTypeIndex;
					for (actionTypeIndex = 0; actionTypeIndex < actionTypes.Count; actionTypeIndex++)
					{
						ActionDescription actionDescription = actionTypes.ElementAt(actionTypeIndex);
						if (type != TriggerType.WouldBeDealtDamage || includeWouldBeDealtDamage)
						{
							bool finishedApplying = false;
							// Triggers already applied or ruled out in this category and pass.
							// They are skipped in later rounds.
							List<ITrigger> usedTriggers = new List<ITrigger>();
							while (!finishedApplying && this.ShouldContinueToApplyTriggers(action, type))
							{
								List<ITrigger> applicable = new List<ITrigger>();
								// Triggers that do not apply are ruled out for the rest of the
								// pass, except in damage-amount categories. There, a trigger that
								// failed to match can match after another modifier changes the
								// damage, so it is checked again each round.
								foreach (ITrigger trigger in from t in this._triggers[type]
								orderby this.FindCardSource(t).Card.PlayIndex
								select t)
								{
									if (this.IsTriggerApplicableToSituation(trigger, action, timing, usedTriggers, actionDescription, triggerPlayIndex))
									{
										applicable.Add(trigger);
									}
									else if (!this.DoesTriggerTypeModifyDamageAmount(type))
									{
										usedTriggers.Add(trigger);
									}
								}
								// Phase-change triggers created by the previous trigger run and
								// filed under an earlier category are offered here, since that
								// category has already been passed.
								int addedIndex = 0;
								while (addedIndex < addedTriggers.Count)
								{
									if (this.IsTriggerApplicableToSituation(addedTriggers[addedIndex], action, timing, usedTriggers, actionDescription, triggerPlayIndex))
									{
										applicable.Add(addedTriggers[addedIndex]);
									}
									addedIndex++;
								}
								// Walks the prioritized triggers from the lowest Priority value up
								// and drops any with a higher value, so only the lowest value
								// survives. Triggers with no priority stay. For example,
								// priorities 1, 2 and none leave the 1 and the unprioritized
								// trigger.
								foreach (ITrigger priorityCheck in (from t in applicable
								where t.Priority != null
								orderby t.Priority.Value
								select t).ToList<ITrigger>())
								{
									if (applicable.Contains(priorityCheck))
									{
										applicable.RemoveAll((ITrigger t) => t.Priority != null && t.Priority.Value > priorityCheck.Priority.Value);
									}
								}
								addedTriggers = new List<ITrigger>();
								// Sorting by play index means First and FirstOrDefault below pick
								// the earliest-played trigger.
								applicable = (from t in applicable
								orderby t.CardSource.Card.PlayIndex
								select t).ToList<ITrigger>();
								if (applicable.Count<ITrigger>() == 0)
								{
									finishedApplying = true;
								}
								else
								{
									List<bool> isAmbiguous = new List<bool>();
									isAmbiguous.Add(false);
									IEnumerator determineIfE = this.IsResolutionAmbiguous(applicable, usedTriggers, type, action, isAmbiguous);
									if (this.UseUnityCoroutines)
									{
										yield return this.GameController.StartCoroutine(determineIfE);
									}
									else
									{
										this.GameController.ExhaustCoroutine(determineIfE);
										yield return null;
									}
									ITrigger applyMe;
									// For an ambiguous order, a stored decision is replayed if one
									// fits. In preview, the first trigger is taken and the result
									// is flagged as order-dependent. If every trigger changes
									// damage type, a damage type is chosen. Otherwise a player
									// picks a card.
									if (isAmbiguous[0])
									{
										if (this.HasDecisionAlreadyBeenMade(preMadeDecisions, applicable))
										{
											applyMe = this.GetPreviouslyMadeDecision(preMadeDecisions, applicable);
										}
										else if (this.GameController.PreviewMode)
										{
											applyMe = applicable.First<ITrigger>();
											this.CurrentDamagePreviewResult.DoesOrderAffectOutcome = true;
										}
										else if (applicable.All((ITrigger t) => t is ChangeDamageTypeTrigger))
										{
											IEnumerable<ChangeDamageTypeTrigger> possibleCards = from t in applicable
											select t as ChangeDamageTypeTrigger;
											IEnumerable<DamageType> possibleTypes = possibleCards.SelectMany((ChangeDamageTypeTrigger ct) => ct.PossibleDamageTypes).Distinct<DamageType>();
											// The type decision is asked only when the triggers
											// offer more than one distinct damage type.
											if (possibleTypes.Count<DamageType>() > 1)
											{
												List<SelectDamageTypeDecision> storedResults = new List<SelectDamageTypeDecision>();
												HeroTurnTakerController decisionMaker = null;
												if (action is DealDamageAction)
												{
													bool heroDecides = false;
													// A hero decides only when exactly one turn taker
													// controls all triggers that decide between types
													// and that turn taker is a hero. Otherwise the
													// decision goes to the controller of the damage
													// source. A non-hero turn taker source leaves the
													// decision maker null.
													if (possibleCards.Where((ChangeDamageTypeTrigger c) => c.IsDecisionBetweenTypes).Select((ChangeDamageTypeTrigger c) => c.CardSource.TurnTakerController).Distinct<TurnTakerController>().Count<TurnTakerController>() == 1)
													{
														heroDecides = possibleCards.Where((ChangeDamageTypeTrigger c) => c.IsDecisionBetweenTypes).Select((ChangeDamageTypeTrigger c) => c.CardSource.TurnTakerController).All((TurnTakerController ttc) => ttc.IsHero);
														if (heroDecides)
														{
															decisionMaker = (from c in possibleCards
															where c.IsDecisionBetweenTypes
															select c.CardSource.HeroTurnTakerController).FirstOrDefault<HeroTurnTakerController>();
														}
													}
													if (!heroDecides && (action as DealDamageAction).DamageSource != null)
													{
														DealDamageAction dealDamageAction = action as DealDamageAction;
														if (dealDamageAction.DamageSource.IsCard)
														{
															decisionMaker = this.GameController.FindCardController(dealDamageAction.DamageSource.Card).DecisionMaker;
														}
														else if (dealDamageAction.DamageSource.IsTurnTaker)
														{
															if (dealDamageAction.DamageSource.TurnTaker.IsHero)
															{
																decisionMaker = this.GameController.FindHeroTurnTakerController(dealDamageAction.DamageSource.TurnTaker.ToHero());
															}
															else
															{
																decisionMaker = null;
															}
														}
													}
												}
												List<DamageType> possibleTypesList = possibleTypes.ToList<DamageType>();
												// The types are sorted so they are always offered in
												// a fixed order.
												possibleTypesList.Sort();
												// The source passed along is that of the trigger
												// offering the most damage types.
												IEnumerator selectDamageE = this.GameController.SelectDamageType(decisionMaker, storedResults, (from ct in possibleCards
												orderby ct.PossibleDamageTypes.Count<DamageType>() descending
												select ct).First<ChangeDamageTypeTrigger>().CardSource, possibleTypesList, action, SelectionType.FinalDamageType);
												if (this.UseUnityCoroutines)
												{
													yield return this.GameController.StartCoroutine(selectDamageE);
												}
												else
												{
													this.GameController.ExhaustCoroutine(selectDamageE);
													yield return null;
												}
												DamageType selectedType = storedResults.First<SelectDamageTypeDecision>().SelectedDamageType.Value;
												// The trigger offering the chosen type is held back
												// and another trigger runs now. The choice is
												// recorded with Order Last, so replays keep picking
												// the others first. That way the chosen trigger
												// applies last and its type is the one that stands.
												ChangeDamageTypeTrigger changeDamageTypeTrigger = (from ct in possibleCards
												where ct.PossibleDamageTypes.Contains(selectedType)
												select ct).FirstOrDefault<ChangeDamageTypeTrigger>();
												applyMe = applicable.Where((ITrigger t) => t != changeDamageTypeTrigger).FirstOrDefault<ITrigger>();
												this.AddDecisionMade(TriggerType.ChangeDamageType, preMadeDecisions, applicable, changeDamageTypeTrigger, PreMadeDecision<ITrigger>.DecisionOrder.Last);
												this.MostRecentlySelectedDamageType = new DamageType?(selectedType);
											}
											else
											{
												// With only one possible type, the last trigger is
												// held back and that type is recorded as selected.
												ChangeDamageTypeTrigger changeDamageTypeTrigger = possibleCards.LastOrDefault<ChangeDamageTypeTrigger>();
												applyMe = applicable.Where((ITrigger t) => t != changeDamageTypeTrigger).FirstOrDefault<ITrigger>();
												this.MostRecentlySelectedDamageType = new DamageType?(possibleTypes.First<DamageType>());
											}
										}
										else
										{
											Log.Debug(LogName.FastCoroutines, "ApplyTriggers: Making a decision about ambiguity, turning fast coroutines off.");
											List<SelectCardDecision> selectCard = new List<SelectCardDecision>();
											IEnumerable<Card> choices = (from trigger in applicable
											select trigger.CardSource.Card).Distinct<Card>();
											SelectionType? selectionType = null;
											// The prompt's label favours damage-amount triggers,
											// then the three named effect types. Failing those, it
											// uses the first type of the first trigger that every
											// applicable trigger shares.
											if (applicable.All((ITrigger t) => t.Types.Contains(TriggerType.IncreaseDamage) || t.Types.Contains(TriggerType.ReduceDamage) || t.Types.Contains(TriggerType.ModifyDamageAmount)))
											{
												selectionType = new SelectionType?(SelectionType.ModifyDamageAmount);
											}
											else if (applicable.All((ITrigger t) => t.Types.Contains(TriggerType.EnneadAnhkEffect)))
											{
												selectionType = new SelectionType?(SelectionType.EnneadAnkhEffect);
											}
											else if (applicable.All((ITrigger t) => t.Types.Contains(TriggerType.EnneadElementsEffect)))
											{
												selectionType = new SelectionType?(SelectionType.EnneadElementsEffect);
											}
											else if (applicable.All((ITrigger t) => t.Types.Contains(TriggerType.EnneadSunEffect)))
											{
												selectionType = new SelectionType?(SelectionType.EnneadSunEffect);
											}
											if (selectionType == null)
											{
												IEnumerable<TriggerType> types = applicable.First<ITrigger>().Types;
												int typeIndex = 0;
												while (typeIndex < types.Count<TriggerType>() && selectionType == null)
												{
													TriggerType trigType = types.ElementAt(typeIndex);
													if (applicable.All((ITrigger t) => t.Types.Contains(trigType)))
													{
														selectionType = trigType.ToSelectionType();
													}
													typeIndex++;
												}
											}
											// Choices are distinct cards, so several triggers from
											// one card appear as a single choice. The first
											// trigger from the picked card is the one applied.
											IEnumerator selectionE = this.GameController.SelectCardAndStoreResults(action.DecisionMaker, SelectionType.AmbiguousDecision, choices, selectCard, false, true, null, null, null, selectionType, null, false, null);
											if (this.UseUnityCoroutines)
											{
												yield return this.GameController.StartCoroutine(selectionE);
											}
											else
											{
												this.GameController.ExhaustCoroutine(selectionE);
												yield return null;
											}
											Log.Debug(LogName.FastCoroutines, "ApplyTriggers: Finished making a decision about ambiguity, turning fast coroutines to: " + this.GameController.PeekFastCoroutines());
											SelectCardDecision selectCardDecision = selectCard.FirstOrDefault<SelectCardDecision>();
											applyMe = applicable.Where((ITrigger trigger) => trigger.CardSource.Card == selectCardDecision.SelectedCard).First<ITrigger>();
											this.AddDecisionMade(type, preMadeDecisions, applicable, applyMe, PreMadeDecision<ITrigger>.DecisionOrder.First);
											// When the decision was made automatically, the rest
											// of the chosen card order is recorded too. Each later
											// pick is paired with the applicable list shortened by
											// one per pick, so later rounds replay the order
											// without prompting.
											if (selectCardDecision.AutoDecided)
											{
												IEnumerable<ITrigger> restOfApplicable = applicable.Skip(1);
												foreach (Card card in selectCardDecision.Choices.Skip(1).ToList<Card>())
												{
													ITrigger cardTrigger = applicable.Where((ITrigger trigger) => trigger.CardSource.Card == card).First<ITrigger>();
													this.AddDecisionMade(type, preMadeDecisions, restOfApplicable, cardTrigger, PreMadeDecision<ITrigger>.DecisionOrder.First);
													restOfApplicable = restOfApplicable.Skip(1);
												}
											}
										}
									}
									else
									{
										applyMe = applicable.FirstOrDefault<ITrigger>();
									}
									// While the chosen trigger runs, any phase-change trigger it
									// adds that matches this action and belongs to an earlier
									// category is queued for the next round. Any trigger it adds
									// for this same non-phase-change action type is marked used,
									// so it does not respond to this action.
									Action<ITrigger> addedTriggersDuringExecution = delegate(ITrigger trigger)
									{
										if (trigger.ActionType == typeof(PhaseChangeAction))
										{
											TriggerType foundType = this.FindIndexTriggerType(trigger);
											if (trigger.DoesMatchTypeAndCriteria(action) && this.ResolutionOrder.IndexOf(foundType) < this.ResolutionOrder.IndexOf(type))
											{
												addedTriggers.Add(trigger);
											}
										}
										else
										{
											if (action.GetType() != typeof(PhaseChangeAction) && trigger.ActionType == action.GetType())
											{
												usedTriggers.Add(trigger);
											}
										}
									};
									this.OnTriggerAdded += addedTriggersDuringExecution;
									// Fast coroutines are forced in preview, and in pretend mode
									// when the card allows it. Each push here is matched by the
									// pop after the trigger runs.
									if (this.GameController.PreviewMode || (this.GameController.PretendMode && applyMe.CardSource.CardController.AllowFastCoroutinesDuringPretend))
									{
										this.GameController.PushFastCoroutines(true);
										Log.Debug(LogName.FastCoroutines, "ApplyTriggers: Forcing fast coroutines for action: " + action + " trigger: " + applyMe);
									}
									else
									{
										this.GameController.PushFastCoroutines(false);
									}
									if (applyMe != null && applyMe.CardSource != null)
									{
										int? playIndex = applyMe.CardSource.Card.PlayIndex;
										if (playIndex != null)
										{
											triggerPlayIndex = new int?(playIndex.Value);
										}
									}
									IEnumerator notify = this.NotifyTrigger(applyMe, action);
									if (this.UseUnityCoroutines)
									{
										yield return this.GameController.StartCoroutine(notify);
									}
									else
									{
										this.GameController.ExhaustCoroutine(notify);
										yield return null;
									}
									this.GameController.PopFastCoroutines();
									this.OnTriggerAdded -= addedTriggersDuringExecution;
									// The applied trigger is never applied again in this category
									// and pass.
									if (!usedTriggers.Contains(applyMe))
									{
										usedTriggers.Add(applyMe);
									}
								}
							}
						}
					}
				}
				triggerPlayIndex = null;
				index++;
			}
			Log.Debug(LogName.Controller, "TriggerManager.ApplyTriggers END");
			Log.Debug(LogName.CoroutineGraph, "TriggerManager.ApplyTriggers END");
			yield break;
		}

		/// <summary>
		/// Tests by simulation whether reordering damage modifiers changes which conditional
		/// ReduceDamage triggers apply. The simulation runs in pretend, silent, fast mode on copies
		/// of the damage, and the result is appended to isOutcomeAffected. When no conditional
		/// triggers are found, it appends false without simulating.
		/// </summary>
		private IEnumerator DoesDamageModifierOrderAffectOutcome(IEnumerable<ITrigger> triggers, IEnumerable<ITrigger> usedTriggers, DealDamageAction dealDamageAction, List<bool> isOutcomeAffected)
		{
			bool result = false;
			// Conditional triggers are the ReduceDamage triggers whose controller says order can
			// matter for this damage, excluding those from cards already used.
			IEnumerable<ITrigger> conditionals = from t in this._triggers[TriggerType.ReduceDamage]
			where t.CardSource.CardController.CanOrderAffectOutcome(dealDamageAction) && !(from u in usedTriggers
			select u.CardSource.Card).Contains(t.CardSource.Card)
			select t;
			if (conditionals.Count<ITrigger>() > 0)
			{
				// The pretend flag, preview recording, fast coroutine setting and log silence are
				// all saved here and restored after the simulation, so the trial runs leave no
				// trace.
				bool wasPretendMode = this.GameController.PretendMode;
				this.GameController.SetPretendMode(true);
				bool didAddActions = this.GameController.AddActionsToPreview;
				this.GameController.AddActionsToPreview = false;
				this.GameController.PushFastCoroutines(true);
				bool wasSilent = Log.Silent;
				Log.Silent = true;
				DealDamageAction baseDamageAction = new DealDamageAction(dealDamageAction);
				List<ITrigger> conditionalsThatApplyAtHighest = new List<ITrigger>();
				// Applying every non-conditional increase first gives the highest amount the
				// damage can reach.
				IEnumerable<ITrigger> IncreasedPossibleTriggers = from t in triggers
				where t.Types.Contains(TriggerType.IncreaseDamage) && !conditionals.Contains(t)
				select t;
				foreach (ITrigger extraTrigger in IncreasedPossibleTriggers)
				{
					IEnumerator incE = extraTrigger.ActionPerformed(baseDamageAction);
					if (this.UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(incE);
					}
					else
					{
						this.GameController.ExhaustCoroutine(incE);
						yield return null;
					}
				}
				foreach (ITrigger conditional in conditionals)
				{
					if (conditional.DoesMatchTypeAndCriteria(baseDamageAction))
					{
						conditionalsThatApplyAtHighest.Add(conditional);
					}
				}
				List<ITrigger> conditionalsThatApplyAtLowest = new List<ITrigger>();
				foreach (ITrigger conditional in conditionals)
				{
					if (!result)
					{
						DealDamageAction testConditional = new DealDamageAction(baseDamageAction);
						// For each conditional, every other reduction from a different card is
						// applied to a fresh copy of the highest-amount damage, conditional ones
						// first, to reach the lowest amount.
						IEnumerable<ITrigger> reducedPossibleTriggers = from t in triggers
						where t.Types.Contains(TriggerType.ReduceDamage) && t.CardSource.Card != conditional.CardSource.Card
						orderby conditionals.Contains(t) descending
						select t;
						foreach (ITrigger reducedTrigger in reducedPossibleTriggers)
						{
							IEnumerator reducedE = reducedTrigger.ActionPerformed(testConditional);
							if (this.UseUnityCoroutines)
							{
								yield return this.GameController.StartCoroutine(reducedE);
							}
							else
							{
								this.GameController.ExhaustCoroutine(reducedE);
								yield return null;
							}
						}
						if (conditional.DoesMatchTypeAndCriteria(testConditional))
						{
							conditionalsThatApplyAtLowest.Add(conditional);
						}
						// Order matters if a conditional matches at one extreme but not the other.
						// For example, a trigger that applies only to damage of 3 or more matches
						// at 4 but not at 1, so result becomes true and the remaining conditionals
						// are skipped.
						if ((conditionalsThatApplyAtHighest.Contains<ITrigger>(conditional) && !conditionalsThatApplyAtLowest.Contains<ITrigger>(conditional)) || (conditionalsThatApplyAtLowest.Contains<ITrigger>(conditional) && !conditionalsThatApplyAtHighest.Contains<ITrigger>(conditional)))
						{
							result = true;
						}
					}
				}
				this.GameController.SetPretendMode(wasPretendMode);
				this.GameController.PopFastCoroutines();
				this.GameController.AddActionsToPreview = didAddActions;
				Log.Silent = wasSilent;
			}
			isOutcomeAffected.Add(result);
			yield break;
		}

		/// <summary>
		/// Returns the first category in ResolutionOrder whose list holds this exact trigger
		/// instance. A trigger filed only under RedirectDamage, which is not in ResolutionOrder,
		/// yields Other.
		/// </summary>
		private TriggerType FindIndexTriggerType(ITrigger trigger)
		{
			foreach (TriggerType type in this.ResolutionOrder)
			{
				List<ITrigger> triggers = this._triggers[type];
				foreach (ITrigger tr in triggers)
				{
					if (trigger == tr)
					{
						return type;
					}
				}
			}
			return TriggerType.Other;
		}

		/// <summary>
		/// Looks for the first stored decision whose choices include all the current ones. With
		/// Order First it returns the stored pick if that trigger is still a choice; if not, it
		/// moves on to the next decision. With Order Last it returns any other trigger, so the
		/// stored pick runs last. Returns null when nothing fits.
		/// </summary>
		private ITrigger GetPreviouslyMadeDecision(IEnumerable<PreMadeDecision<ITrigger>> preMadeDecisions, List<ITrigger> choices)
		{
			foreach (PreMadeDecision<ITrigger> preMadeDecision in preMadeDecisions)
			{
				if (GenericListExtensions.IsSubsetOf<ITrigger>(choices, preMadeDecision.Choices))
				{
					if (choices.Contains(preMadeDecision.Selected) && preMadeDecision.Order == PreMadeDecision<ITrigger>.DecisionOrder.First)
					{
						return preMadeDecision.Selected;
					}
					if (preMadeDecision.Order == PreMadeDecision<ITrigger>.DecisionOrder.Last)
					{
						return (from t in choices
						where t != preMadeDecision.Selected
						select t).FirstOrDefault<ITrigger>();
					}
				}
			}
			return null;
		}

		private bool HasDecisionAlreadyBeenMade(IEnumerable<PreMadeDecision<ITrigger>> preMadeDecisions, List<ITrigger> choices)
		{
			return this.GetPreviouslyMadeDecision(preMadeDecisions, choices) != null;
		}

		/// <summary>
		/// Checks the real used list outside preview and the preview list in preview.
		/// </summary>
		private bool HasRedirectBeenUsed(ITrigger trigger)
		{
			if (!this.GameController.PreviewMode)
			{
				Log.Debug(LogName.CoroutineGraph, "Has redirect " + trigger.CardSource.Card.Title + " been used?: " + this._usedRedirects.Contains(trigger));
				return this._usedRedirects.Contains(trigger);
			}
			Log.Debug(LogName.CoroutineGraph, "Has preview redirect " + trigger.CardSource.Card.Title + " been used?: " + this._usedRedirects.Contains(trigger));
			return this._usedRedirectsPreview.Contains(trigger);
		}

		private bool IsMarkedForRemoval(ITrigger trigger)
		{
			return this._removeUs.Contains(trigger);
		}

		/// <summary>
		/// Decides whether the order of the given triggers needs a player's choice, and writes the
		/// answer into isAmbiguous[0]. Callers pass non-empty lists. Several stages can only clear
		/// the flag: only the same-card stage can set it, and only when a card has several
		/// redirects.
		/// </summary>
		private IEnumerator IsResolutionAmbiguous(List<ITrigger> triggers, IEnumerable<ITrigger> previouslyUsedTriggers, TriggerType type, GameAction action, List<bool> isAmbiguous)
		{
			Log.Debug(LogName.Controller, "TriggerManager.IsResolutionAmbiguous");
			bool result = triggers.Count<ITrigger>() > 1;
			result &= !(action is PhaseChangeAction);
			if (result)
			{
				// Unless some trigger says its order matters, the categories listed below are
				// never treated as ambiguous.
				bool anyTriggerPriority = triggers.Any((ITrigger t) => t.OrderMatters != null && t.OrderMatters.Value);
				if (!anyTriggerPriority)
				{
					result &= type != TriggerType.CancelAction;
					result &= type != TriggerType.GameOver;
					result &= type != TriggerType.AddStatusEffectToDamage;
					result &= type != TriggerType.AddTrigger;
					result &= type != TriggerType.RemoveTrigger;
					result &= type != TriggerType.ImmuneToDamage;
					result &= type != TriggerType.Hidden;
					result &= type != TriggerType.ChangeTriggerCriteria;
					result &= type != TriggerType.ShowMessage;
					result &= type != TriggerType.RemoveTarget;
					result &= type != TriggerType.MakeDamageIrreducible;
				}
			}
			Card card = this.FindCardSource(triggers.First<ITrigger>()).Card;
			// When every trigger comes from the same card, several redirects among them keep the
			// order ambiguous. Otherwise, the order is not ambiguous if every trigger's associated
			// cards include all associated cards of the group.
			if (result && triggers.All((ITrigger t) => this.FindCardSource(t).Card == card))
			{
				if (triggers.Count((ITrigger t) => t.Types.Contains(TriggerType.RedirectDamage)) > 1)
				{
					result = true;
				}
				else
				{
					IEnumerable<Card> topCards = from cs in triggers.SelectMany((ITrigger t) => this.FindCardSource(t).AssociatedCardSources)
					select cs.Card;
					bool allCardsAreInTopCards = true;
					foreach (IEnumerable<Card> cards in from t in triggers
					select (from cs in this.FindCardSource(t).AssociatedCardSources
					select cs.Card))
					{
						if (!cards.ContainsAll(topCards))
						{
							allCardsAreInTopCards = false;
						}
					}
					if (allCardsAreInTopCards)
					{
						result = false;
					}
				}
			}
			// Outside redirects, copies of one card identifier with no cards next to or under
			// them, and with no change-damage-type trigger among them, are treated as
			// interchangeable.
			if (result && type != TriggerType.RedirectDamage)
			{
				string cardIdentifier = this.FindCardSource(triggers.First<ITrigger>()).Card.Identifier;
				if (triggers.All(delegate(ITrigger trigger)
				{
					CardSource source = this.FindCardSource(trigger);
					return !(trigger is ChangeDamageTypeTrigger) && source.Card.Identifier == cardIdentifier && source.Card.NextToLocation.Cards.Count<Card>() == 0 && source.Card.UnderLocation.Cards.Count<Card>() == 0;
				}))
				{
					result = false;
				}
			}
			// Unless the player policy is Never, a set of triggers that are all optional is not
			// treated as ambiguous.
			if (result && this.GameController.PlayerPolicies.AutoOptionalRedirectOrder != AlwaysSmartNever.Never)
			{
				result &= !triggers.All((ITrigger t) => t.IsActionOptional != null && t.IsActionOptional.Value);
			}
			// For damage-amount categories, at least one card must report that order can matter.
			// If every card asks for simulation, the simulated result has the final say.
			if (result && action is DealDamageAction && this.DoesTriggerTypeModifyDamageAmount(type))
			{
				if (!triggers.Any((ITrigger t) => t.CardSource.CardController.CanOrderAffectOutcome(action)))
				{
					result = false;
				}
				if (result && triggers.All((ITrigger t) => t.CardSource.CardController.RunModifyDamageAmountSimulationForThisCard))
				{
					List<bool> isOrderAffected = new List<bool>();
					IEnumerator calculateE = this.DoesDamageModifierOrderAffectOutcome(triggers, previouslyUsedTriggers, (DealDamageAction)action, isOrderAffected);
					if (this.UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(calculateE);
					}
					else
					{
						this.GameController.ExhaustCoroutine(calculateE);
						yield return null;
					}
					result &= isOrderAffected[0];
				}
			}
			isAmbiguous[0] = result;
			yield break;
		}

		/// <summary>
		/// Works on a clone of the trigger's source. The game controller's replacement is used when
		/// one exists, so ordering and card choices reflect the replaced card.
		/// </summary>
		private CardSource FindCardSource(ITrigger trigger)
		{
			CardSource cardSource = (CardSource)trigger.CardSource.Clone();
			CardSource replacementCardSource = this.GameController.DoesCardSourceGetReplaced(cardSource);
			if (replacementCardSource != null)
			{
				return replacementCardSource;
			}
			return cardSource;
		}

		private bool IsResponder(GameAction action, ITrigger trigger)
		{
			// An action with no Responders filter accepts every trigger.
			return action.Responders == null || action.Responders(trigger);
		}

		/// <summary>
		/// Runs the checks in sequence, each only while the trigger is still applicable. Because of
		/// the description check, a trigger whose ActionDescriptions contain only DamageTaken
		/// applies only in the first DealDamageAction pass. A trigger with no descriptions applies
		/// only in the Unspecified pass.
		/// </summary>
		private bool IsTriggerApplicableToSituation(ITrigger trigger, GameAction action, TriggerTiming timing, IEnumerable<ITrigger> usedTriggers, ActionDescription actionDescription, int? mostRecentTriggerPlayIndex)
		{
			bool isApplicable = !this.IsMarkedForRemoval(trigger);
			if (isApplicable)
			{
				isApplicable &= !usedTriggers.Contains(trigger);
			}
			if (isApplicable)
			{
				isApplicable &= this.IsResponder(action, trigger);
			}
			if (isApplicable)
			{
				isApplicable &= trigger.Timing == timing;
			}
			if (isApplicable)
			{
				isApplicable &= trigger.DoesMatchTypeAndCriteria(action);
			}
			if (isApplicable && trigger.RequireActionSuccess)
			{
				isApplicable &= action.IsSuccessful;
			}
			if (isApplicable)
			{
				if (trigger.ActionDescriptions != null)
				{
					isApplicable &= trigger.ActionDescriptions.Contains(actionDescription);
				}
				else
				{
					isApplicable &= (actionDescription == ActionDescription.Unspecified);
				}
			}
			if (isApplicable && action is DealDamageAction)
			{
				DealDamageAction dda = action as DealDamageAction;
				if (dda.DamageSource.IsCard)
				{
					isApplicable &= this.GameController.IsCardVisibleToCardSource(dda.DamageSource.Card, trigger.CardSource);
				}
				else if (dda.DamageSource.IsTurnTaker)
				{
					isApplicable &= this.GameController.IsTurnTakerVisibleToCardSource(dda.DamageSource.TurnTaker, trigger.CardSource);
				}
				// Cancel-action triggers can respond even when the damage target is not visible to
				// them.
				if (!trigger.Types.Contains(TriggerType.CancelAction))
				{
					isApplicable &= this.GameController.IsCardVisibleToCardSource(dda.Target, trigger.CardSource);
				}
			}
			if (isApplicable)
			{
				// After an action, only triggers whose Index is at most the index recorded before
				// the action began can respond, so triggers added during the action do not react
				// to it. Phase changes are exempt.
				if (timing == TriggerTiming.After)
				{
					if (!(action is PhaseChangeAction))
					{
						if (action.MostRecentTriggerIndexBeforeActionOccurred != null)
						{
							isApplicable &= (trigger.Index <= action.MostRecentTriggerIndexBeforeActionOccurred.Value);
						}
					}
				}
			}
			if (isApplicable)
			{
				if (mostRecentTriggerPlayIndex != null)
				{
					// During a phase change, once a trigger has been applied in this category,
					// only triggers played at or after it remain eligible.
					if (action is PhaseChangeAction)
					{
						if (trigger.CardSource != null)
						{
							int? playIndex = trigger.CardSource.Card.PlayIndex;
							if (playIndex != null)
							{
								isApplicable &= (trigger.CardSource.Card.PlayIndex.Value >= mostRecentTriggerPlayIndex.Value);
							}
						}
					}
				}
			}
			return isApplicable;
		}

		private IEnumerator NotifyTrigger(ITrigger trigger, GameAction action)
		{
			Log.Debug(LogName.Controller, "TriggerManager.NotifyTrigger: " + trigger);
			// Inhibitors are allowed only while a status-effect trigger runs, and are switched off
			// again right after it finishes.
			if (trigger.IsStatusEffect)
			{
				this.GameController.AllowInhibitors = true;
			}
			IEnumerator actionE = trigger.ActionPerformed(action);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(actionE);
			}
			else
			{
				this.GameController.ExhaustCoroutine(actionE);
				yield return null;
			}
			if (trigger.IsStatusEffect)
			{
				this.GameController.AllowInhibitors = false;
			}
			yield break;
		}

		/// <summary>
		/// Searches every category list, since one trigger can be filed in two. Each call removes
		/// at most one occurrence from each list.
		/// </summary>
		private void RemoveTrigger(ITrigger trigger)
		{
			IEnumerable<TriggerType> triggerKeys = this._triggers.Keys;
			int index = triggerKeys.Count<TriggerType>() - 1;
			while (index >= 0)
			{
				if (this._triggers[triggerKeys.ElementAt(index)].Contains(trigger))
				{
					this._triggers[triggerKeys.ElementAt(index)].Remove(trigger);
				}
				index--;
			}
		}

		/// <summary>
		/// Stops on a game over, except in the PretendGameOver category, which runs only during a
		/// pretend game over that is not a real one. Damage-related categories also stop once the
		/// damage can no longer be dealt, and phase changes stop when a next phase override is set.
		/// </summary>
		private bool ShouldContinueToApplyTriggers(GameAction action, TriggerType type)
		{
			bool result = true;
			if (type != TriggerType.PretendGameOver)
			{
				result &= !this.GameController.IsGameOver;
			}
			else
			{
				result &= (this.GameController.IsPretendGameOver && !this.GameController.IsRealGameOver);
			}
			if (action is DealDamageAction && (this.DoesTriggerTypeModifyDamageAmount(type) || type == TriggerType.RedirectDamage || type == TriggerType.WouldBeDealtDamage))
			{
				result &= (action as DealDamageAction).CanDealDamage;
			}
			if (action is PhaseChangeAction)
			{
				result &= (this.GameController.Game.OverrideNextTurnPhase == null);
			}
			if (!result)
			{
				Log.Debug(LogName.Model, "ShouldContinueToApplyTriggers?:" + result);
			}
			return result;
		}

		/// <summary>
		/// Checks success requirement and visibility of the target and source. A trigger whose only
		/// type is RedirectDamage also needs redirectable damage, while a mixed-type trigger skips
		/// that check. The trigger must also not be queued for removal, must have Before timing and
		/// must not be used yet in this loop.
		/// </summary>
		private bool IsPermittableRedirectTrigger(GameAction action, ITrigger trigger)
		{
			if (!action.IsSuccessful && trigger.RequireActionSuccess)
			{
				return false;
			}
			if (action is DealDamageAction)
			{
				DealDamageAction dda = action as DealDamageAction;
				if (!this.GameController.IsCardVisibleToCardSource(dda.Target, trigger.CardSource))
				{
					return false;
				}
				if (dda.DamageSource.IsCard && !this.GameController.IsCardVisibleToCardSource(dda.DamageSource.Card, trigger.CardSource))
				{
					return false;
				}
				if (dda.DamageSource.IsTurnTaker && !this.GameController.IsTurnTakerVisibleToCardSource(dda.DamageSource.TurnTaker, trigger.CardSource))
				{
					return false;
				}
				if (trigger.Types.Contains(TriggerType.RedirectDamage))
				{
					if (trigger.Types.Count<TriggerType>() == 1)
					{
						if (!dda.IsRedirectable)
						{
							return false;
						}
					}
				}
			}
			return !this.IsMarkedForRemoval(trigger) && trigger.Timing == TriggerTiming.Before && !this.HasRedirectBeenUsed(trigger);
		}

		private bool DoesTriggerTypeModifyDamageAmount(TriggerType type)
		{
			return type == TriggerType.IncreaseDamage || type == TriggerType.ModifyDamageAmount || type == TriggerType.ReduceDamage || type == TriggerType.ReduceDamageLimited || type == TriggerType.ReduceDamageOneUse;
		}

		/// <summary>
		/// Shared by every TriggerManager instance. GetNextTriggerIndex returns the current value
		/// and then increments it, giving 0, 1, 2 and so on.
		/// </summary>
		private static int _triggerIndex;

		public static int GetNextTriggerIndex()
		{
			return TriggerManager._triggerIndex++;
		}

		/// <summary>
		/// Highest Index among all filed triggers. Max throws when no triggers are filed.
		/// </summary>
		public int GetMostRecentTriggerIndex()
		{
			return (from trigger in (from t in this._triggers.Values
			select t).SelectMany((List<ITrigger> t) => t)
			select trigger.Index).Max<int>();
		}

		/// <summary>
		/// Registers the inhibiting criteria together with a hidden After trigger. When an action
		/// meets expiryCriteria, that trigger drops the criteria and removes itself at once instead
		/// of being queued. The local trigger variable is assigned before the trigger is added, so
		/// the closure sees it.
		/// </summary>
		public void AddTemporaryTriggerInhibitor<T>(Func<ITrigger, bool> triggerCriteria, Func<T, bool> expiryCriteria, CardSource cardSource) where T : GameAction
		{
			this._inhibitedTriggers.Add(triggerCriteria);
			ITrigger trigger = null;
			Func<T, IEnumerator> remove = delegate(T action)
			{
				this._inhibitedTriggers.Remove(triggerCriteria);
				this.RemoveTrigger(trigger);
				return this.GameController.DoNothing();
			};
			trigger = new Trigger<T>(this.GameController, expiryCriteria, remove, new TriggerType[]
			{
				TriggerType.Hidden
			}, TriggerTiming.After, cardSource, null, false, true, null, false, null, null);
			this.AddTrigger(trigger);
		}

		private List<Func<ITrigger, bool>> _inhibitedTriggers;

		/// <summary>
		/// A trigger is inhibited when any registered criteria match it. With no inhibitors
		/// registered, the result is false.
		/// </summary>
		public bool IsTriggerInhibited(ITrigger trigger)
		{
			return this._inhibitedTriggers.Any((Func<ITrigger, bool> criteria) => criteria(trigger));
		}
	}
}
