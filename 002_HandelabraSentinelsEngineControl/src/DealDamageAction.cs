/*
 * Represents one instance of damage: its source, current target, amount and type, plus the flags
 * that modifier actions read and change before the damage resolves. Modifiers call
 * AddDamageModifier, which applies their change at once and records them. The amount is either a
 * fixed number or a per-target function with accumulated adjustments. On success, hit points are
 * reduced and the journal is updated. RunAfterActionAndBeforeTriggers then runs status-effect
 * responses and destroys the target if the game controller says it will be destroyed. The Target
 * setter keeps _allTargets filled, so every target the damage was ever aimed at, through redirects
 * or other modifiers, stays listed.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;

namespace Handelabra.Sentinels.Engine.Controller
{
	public class DealDamageAction : GameAction
	{
		public bool WasOptional { get; private set; }

		//what damage *should* it do?
		public int Amount
		{
			// When a dynamic amount yields a value for the current target, the result is that
			// value plus the stored adjustments. Otherwise the fixed amount is used. If the
			// function returns null for this target, the fixed amount applies instead.
			get 
			{
				if (_dynamicAmount != null && _dynamicAmount(Target).HasValue)
				{
					return _dynamicAmount.Invoke(Target).Value + _dynamicAmountAdjustments;
				}
				else
				{
					return _fixedAmount;
				}
			}
			// In dynamic mode only the difference is stored, so later changes to the function's
			// result still show through. Example: the function gives 3 and adjustments are 0;
			// setting Amount to 5 adds 5-3=2 to the adjustments. If the function later gives 4,
			// Amount reads 6.
			set
			{
				if (_dynamicAmount != null && _dynamicAmount(Target).HasValue)
				{
					_dynamicAmountAdjustments += value - Amount;
				}
				else
				{
					_fixedAmount = value;
				}
			}
		}

		/// <summary>
		/// Without a dynamic function, callers get a function that ignores its argument and returns
		/// the current Amount.
		/// </summary>
		public Func<Card, int?> DynamicAmount
		{
			get
			{
				return _dynamicAmount ?? (target => Amount);
			}
		}

		public Func<Card, int?> DynamicOriginalAmount
		{
			get
			{
				return _dynamicAmount ?? (target => OriginalAmount);
			}
		}

		/// <summary>
		/// In dynamic mode this is the raw function result without adjustments; otherwise it is the
		/// amount given at construction, untouched by later modifiers.
		/// </summary>
		public int OriginalAmount
		{
			get
			{
				if (_dynamicAmount != null && _dynamicAmount(Target).HasValue)
				{
					return _dynamicAmount.Invoke(Target).Value;
				}
				else
				{
					return _originalAmount;
				}
			}
		}

		public bool CanDealDamage { get; set; }

		public DamageSource DamageSource { get; set; }

		//what type of damage is it?
		public DamageType DamageType { get; set; }

		//what type of damage was it when it was first declared?
		public DamageType OriginalDamageType { get; private set; }

		//what was the target when it was first declared?
		public Card OriginalTarget { get { return _originalTarget; } }

		//list of all targets it was originally supposed to hit
		//need this cuz the target switches around
		public IEnumerable<Card> AllTargets { get { return _allTargets; } }

		/// <summary>
		/// Set only in DoActionOnSuccess when a positive amount was actually taken.
		/// RunAfterActionAndBeforeTriggers needs it before it tries to destroy the target.
		/// </summary>
		public bool DidDealDamage { get; private set; }

		//is it irreducible?
		public bool IsIrreducible { get; set; }

		//can it be increased?
		public bool IsUnincreasable { get; set; }

		//can it be redirected?
		public bool IsRedirectable { get; set; }

		//who is taking the damage
		//this can change as damage is redirected later on
		public Card Target
		{
			get
			{
				return _target;
			}

			// Each new target is appended once, so a redirect back to an earlier target does not
			// add a duplicate. This setter needs _allTargets to exist already.
			set
			{
				//add the target to the list of targets, if necessary
				if (!_allTargets.Contains(value))
				{
					_allTargets.Add(value);
				}

				_target = value;
			}
		}

		//if damage redirects, this increases by 1
		public int NumberOfTimesRedirected { get; set; }

		//responses to DealDamageAction go here.
		List<Func<DealDamageAction, IEnumerator>> _statusEffects;
		/// <summary>
		/// Exposes the live list, so additions made through it also reach this action.
		/// </summary>
		public List<Func<DealDamageAction, IEnumerator>> StatusEffectResponses { get { return _statusEffects; } }

		public bool UnknownDamageType { get; set; }

		public List<DealDamageAction> StoredResults { get; set; }

		//what modifiers were applied to this damage?
		List<ModifyDealDamageAction> _damageModifiers;

		public IEnumerable<ModifyDealDamageAction> DamageModifiers { get { return _damageModifiers; } }

		//what damage modifiers were ignored for this damage?
		List<ModifyDealDamageAction> _skippedDamageModifiers;
		public IEnumerable<ModifyDealDamageAction> SkippedDamageModifiers { get { return _skippedDamageModifiers; } }

		//destroycardaction for when it kills something
		private List<DestroyCardAction> _destroyCardAction = new List<DestroyCardAction>();

		public bool DidDestroyTarget
		{
			get
			{
				if (DestroyCardAction != null && DestroyCardAction.WasCardDestroyed)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Reads the first entry of the list that RunAfterActionAndBeforeTriggers hands to
		/// DestroyCard; it is null while that list is empty.
		/// </summary>
		public DestroyCardAction DestroyCardAction { get { return _destroyCardAction.FirstOrDefault(); } }

		/// <summary>
		/// Captured just before hit points are reduced. It stays null if the damage fizzled before
		/// that point.
		/// </summary>
		public int? TargetHitPointsBeforeBeingDealtDamage { get; private set; }

		public int? SequenceIndex { get; private set;  }

		private int _fixedAmount;

		//original amount
		private int _originalAmount;

		//original target. this never changes.
		private Card _originalTarget;

		//all targets, be it from redirect or other damage modifiers
		private List<Card> _allTargets;

		//the current target
		private Card _target;

		//used for damage that changes
		private int _dynamicAmountAdjustments;
		/// <summary>
		/// Per-target amount function; it stays null for fixed-amount damage, and the amount
		/// getters and setters test it first.
		/// </summary>
		private Func<Card, int?> _dynamicAmount;

		//should we properly resolve the damage dealt
		private bool _resolved;
		/// <summary>
		/// An unsuccessful action always counts as resolved. A successful one counts only once
		/// DoActionOnSuccess has finished.
		/// </summary>
		public bool IsResolved
		{
			get
			{
				return _resolved || !IsSuccessful;
			}
			private set
			{
				_resolved = value;
			}
		}

		public DealDamageAction(GameController gameController, DamageSource damageSource, Card target, int amount, DamageType type, bool isIrreducible = false, Func<DealDamageAction, IEnumerator> addStatusEffect = null, List<DealDamageAction> storedResults = null, int? sequenceIndex = null, bool wasOptional = false)
			: base(gameController)
		{
			this.DamageSource = damageSource;
			_originalTarget = target;
			// The list must be created before Target is assigned, because the Target setter adds
			// to it.
			_allTargets = new List<Card>();
			Target = target;
			this._fixedAmount = amount;
			this.DamageType = type;
			this.IsIrreducible = isIrreducible;
			this.IsUnincreasable = IsUnincreasable;
			this.CanDealDamage = true;
			this._originalAmount = amount;
			this.OriginalDamageType = type;
			this._statusEffects = new List<Func<DealDamageAction, IEnumerator>>();
			if (addStatusEffect != null)
			{
				AddStatusEffectResponse(addStatusEffect);
			}
			this.UnknownDamageType = false;
			this.StoredResults = storedResults;
			this._damageModifiers = new List<ModifyDealDamageAction>();
			this._skippedDamageModifiers = new List<ModifyDealDamageAction>();
			this.IsRedirectable = true;
			this.SequenceIndex = sequenceIndex;
			this.WasOptional = wasOptional;
		}

		/// <summary>
		/// The fixed amount is passed as 0 and the function stored afterwards, so every amount read
		/// goes through the function when it yields a value.
		/// </summary>
		public DealDamageAction(GameController gameController, DamageSource damageSource, Card target, Func<Card, int?> dynamicAmount, DamageType type, bool isIrreducible = false, Func<DealDamageAction, IEnumerator> addStatusEffect = null, List<DealDamageAction> storedResults = null, int? sequenceIndex = null, bool wasOptional = false)
			: this(gameController, damageSource, target, 0, type, isIrreducible, addStatusEffect, storedResults, sequenceIndex, wasOptional)
		{
			_dynamicAmount = dynamicAmount;
		}

		public DealDamageAction(CardSource cardSource, DamageSource damageSource, Card target, int amount, DamageType type, bool isIrreducible = false, Func<DealDamageAction, IEnumerator> addStatusEffect = null, List<DealDamageAction> storedResults = null, int? sequenceIndex = null, bool wasOptional = false)
			: this(cardSource.GameController, damageSource, target, amount, type, isIrreducible, addStatusEffect, storedResults, sequenceIndex, wasOptional)
		{
			this.CardSource = cardSource;
		}

		public DealDamageAction(CardSource cardSource, DamageSource damageSource, Card target, Func<Card, int?> dynamicAmount, DamageType type, bool isIrreducible = false, Func<DealDamageAction, IEnumerator> addStatusEffect = null, List<DealDamageAction> storedResults = null, int? sequenceIndex = null, bool wasOptional = false)
			: this(cardSource.GameController, damageSource, target, 0, type, isIrreducible, addStatusEffect, storedResults, sequenceIndex, wasOptional)
		{
			this.CardSource = cardSource;
			_dynamicAmount = dynamicAmount;
		}

		/// <summary>
		/// Creates a new damage action from an existing one, carrying over amounts, flags, targets
		/// and redirect count. The modifier and skipped-modifier lists start empty, so modifiers
		/// applied to the original are not recorded on the copy.
		/// </summary>
		public DealDamageAction(DealDamageAction original)
			: base(original)
		{
			this.DamageSource = original.DamageSource;
			// The target list is copied before Target is assigned, so the current target is not
			// appended to an empty list or to the original's list.
			_allTargets = original.AllTargets.ToList();
			Target = original.Target;
			this.DamageType = original.DamageType;
			this._fixedAmount = original._fixedAmount;
			this._dynamicAmount = original._dynamicAmount;
			this._dynamicAmountAdjustments = original._dynamicAmountAdjustments;
			this.IsIrreducible = original.IsIrreducible;
			this.IsUnincreasable = original.IsUnincreasable;
			this.CanDealDamage = original.CanDealDamage;
			this.DidDealDamage = original.DidDealDamage;
			this._originalAmount = original.OriginalAmount;
			this.OriginalDamageType = original.OriginalDamageType;
			this._originalTarget = original.OriginalTarget;
			// The status-effect list is the same list object as the original's, so responses added
			// to either are seen by both.
			this._statusEffects = original.StatusEffectResponses;
			NumberOfTimesRedirected = original.NumberOfTimesRedirected;
			this._damageModifiers = new List<ModifyDealDamageAction>();
			this._skippedDamageModifiers = new List<ModifyDealDamageAction>();
			this.TargetHitPointsBeforeBeingDealtDamage = original.TargetHitPointsBeforeBeingDealtDamage;
			this.IsRedirectable = original.IsRedirectable;
			this.SequenceIndex = original.SequenceIndex;
			this.WasOptional = original.WasOptional;
		}

		/// <summary>
		/// Overwrites this action's state with another's, without replacing the target history or
		/// modifier lists. Adjustments are cleared first so the Amount setter measures against the
		/// raw dynamic value. Example: raw function value 3 and other.Amount 5 leave adjustments at
		/// 2.
		/// </summary>
		public void CopyValuesFrom(DealDamageAction other)
		{
			CardSource = other.CardSource;
			DamageSource = other.DamageSource;
			Target = other.Target;
			_dynamicAmountAdjustments = 0;
			Amount = other.Amount;
			DamageType = other.DamageType;
			IsIrreducible = other.IsIrreducible;
			IsUnincreasable = other.IsUnincreasable;
			_statusEffects = other.StatusEffectResponses;
			NumberOfTimesRedirected = other.NumberOfTimesRedirected;
			SequenceIndex = other.SequenceIndex;
			CanBeCancelled = other.CanBeCancelled;
		}

		public override void InitiateAction()
		{
			string prefix = IsPretend ? "PRETEND: " : "";
			string sourceName = "null";
			if (this.DamageSource != null && this.DamageSource.IsCardOrTurnTaker)
			{
				if (this.DamageSource.IsCard)
				{
					sourceName = this.DamageSource.Card.Title;
				}
				else if (this.DamageSource.IsTurnTaker)
				{
					sourceName = this.DamageSource.TurnTaker.Name;
				}
			}

			string targetName = Target == null ? "null" : Target.Title;
			Log.Debug(LogName.ActionLog, prefix + sourceName + " initiates " + Amount + " " + DamageType + " damage to " + targetName + ".");
		}

		public override string ToString()
		{
			string damageSourceName = DamageSource != null && DamageSource.HasTitleOrName ? DamageSource.TitleOrName : "null";
			string targetName = Target == null ? "null" : Target.Title;
			return "[DealDamageAction: DamageSource=" + damageSourceName + ", Target=" + targetName + ", Amount=" + Amount + ", DamageType=" + DamageType + ", Identifier=" + ActionIdentifier + "]";
		}

		/// <summary>
		/// Damage lands only if the target has hit points and the source is either not a card or a
		/// card still in play. Either way, the action is marked resolved afterwards.
		/// </summary>
		protected override IEnumerator DoActionOnSuccess()
		{
			// A turn-taker source passes the second test without needing to be in play.
			if (Target.HitPoints.HasValue && (!DamageSource.IsCard || DamageSource.Card.IsInPlay))
			{
				TargetHitPointsBeforeBeingDealtDamage = Target.HitPoints.Value;
				if (Amount > 0)
				{
					if (DamageSource != null)
					{
						Log.Debug(LogName.DamageLog, DamageSource.TitleOrName + " deals " + Target.Title + " " + Amount + " " + DamageType + " damage.");
					}
					Target.TakeDamage(Amount);
					Log.Debug(LogName.DamageLog, Target.Title + " is now at " + Target.HitPoints + " HP.");
					DidDealDamage = true;
					if(Amount > 0)
					{
						Card badgeCard = CardSource != null ? CardSource.Card : null;
						if (DamageSource.IsCard)
						{
							GameController.Game.Journal.RecordDealDamage(DamageSource.Card, Target, Amount, DamageType, badgeCard, NumberOfTimesRedirected);
						}
						else if (DamageSource.IsTurnTaker)
						{
							GameController.Game.Journal.RecordDealDamage(DamageSource.TurnTaker, Target, Amount, DamageType, badgeCard, NumberOfTimesRedirected);
						}
					}
				}
				else
				{
					Log.Debug("Damage amount was 0, so no damage was dealt.");
				}
			}
			else
			{
				if (!Target.HitPoints.HasValue)
				{
					Log.Debug(Target.Title + " does not have any HP. Damage fizzles.");
				}
				else
				{
					Log.Debug(DamageSource.Card.Title + " is no longer in play and cannot deal damage. Damage fizzles.");
				}
			}

			IsResolved = true;
			yield return null;
		}

		/// <summary>
		/// Only logs what would happen; hit points, DidDealDamage and the journal are left
		/// unchanged.
		/// </summary>
		protected override IEnumerator DoPretendAction()
		{
			if (Amount > 0)
			{
				string sourceName = this.DamageSource.TitleOrName;
				string targetName = Target == null ? "UNKNOWN" : Target.Title;
				Log.Debug(LogName.Debug, "PRETEND: " + sourceName + " deals " + targetName + " " + Amount + " " + DamageType + " damage.");
				if (Target != null && Target.HitPoints.HasValue && Target.HitPoints.Value <= 0)
				{
					Log.Debug(LogName.Debug, "PRETEND: Less than 0 HP, so kill it.");
				}
			}
			else
			{
				Log.Debug(LogName.Debug, "PRETEND: Damage amount was 0, so no damage was dealt.");
			}
			yield return null;
		}

		/// <summary>
		/// Status-effect responses run in list order and only in real mode. Each coroutine is
		/// either yielded through Unity or run to the end synchronously.
		/// </summary>
		public override IEnumerator RunAfterActionAndBeforeTriggers()
		{
			if (GameController.RealMode)
			{
				foreach (Func<DealDamageAction, IEnumerator> statusEffect in _statusEffects)
				{
					IEnumerator statusEffectCoroutine = statusEffect(this);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(statusEffectCoroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(statusEffectCoroutine);
						yield return null;
					}
				}
			}

			// Destruction is only checked after real damage was dealt. The damage source's card,
			// if any, is passed as the cause, and this action is passed as the responsible action.
			if (DidDealDamage && Target != null)
			{
				if (GameController.WillBeDestroyed(Target))
				{
					CardSource cardSource = DamageSource.GetCardSource();
					IEnumerator coroutine = GameController.DestroyCard(GameController.FindCardController(Target), _destroyCardAction, null, null, this, null, null, null, cardSource);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// Outside real mode, responses are dropped, which matches RunAfterActionAndBeforeTriggers
		/// skipping them there.
		/// </summary>
		public void AddStatusEffectResponse(Func<DealDamageAction, IEnumerator> statusEffectResponse)
		{
			if (GameController.RealMode)
			{
				_statusEffects.Add(statusEffectResponse);
			}
		}

		/// <summary>
		/// Damage from a turn taker never counts as one card affecting another.
		/// </summary>
		public override bool? DoesFirstCardAffectSecondCard(Func<Card, bool> first, Func<Card, bool> second)
		{
			if (DamageSource.IsCard)
			{
				return first.Invoke(DamageSource.Card) && second.Invoke(Target);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Applies the modifier's change before recording it, so the values here always already
		/// reflect every modifier in the list.
		/// </summary>
		public void AddDamageModifier(ModifyDealDamageAction action)
		{
			action.ModifyDamage();
			_damageModifiers.Add(action);
		}

		public void AddSkippedDamageModifier(ModifyDealDamageAction action)
		{
			_skippedDamageModifiers.Add(action);
		}
	}
}
