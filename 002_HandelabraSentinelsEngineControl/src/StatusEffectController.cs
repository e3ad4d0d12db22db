/*
 * Wraps one status effect and answers rule queries about it: whether a card may deal damage, gain
 * HP or be played, whether an action type is allowed for a turn taker, what keeps a card
 * indestructible, and whether a named effect is active. Each query tests the wrapped effect's
 * concrete type and, on a match, evaluates that effect's criteria expressions against the given
 * card or turn taker. Any other effect type gets the permissive answer. It also resolves which
 * turn taker an effect belongs to, and keeps a list of triggers that callers add and remove.
 */
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller
{
	public class StatusEffectController
	{
		/// <summary>
		/// The trigger list starts empty and is filled only through AddTrigger.
		/// </summary>
		public StatusEffectController (StatusEffect statusEffect)
		{
			StatusEffect = statusEffect;
			Triggers = new List<ITrigger> ();
		}

		public StatusEffect StatusEffect { get; private set; }

		public List<ITrigger> Triggers { get; private set; }

		/// <summary>
		/// Returns false only for a CannotDealDamageStatusEffect that has no target criteria and
		/// whose source criteria match the card. When target criteria exist, this check lets the
		/// card through.
		/// </summary>
		public bool AskIfCardCanDealDamage(Card card)
		{
			if (StatusEffect is CannotDealDamageStatusEffect)
			{
				CannotDealDamageStatusEffect typed = (StatusEffect as CannotDealDamageStatusEffect);

				if (typed.TargetCriteria.HasCriteria)
				{
					return true;
				}
				else if (typed.SourceCriteria.HasCriteria)
				{
					return !typed.SourceCriteria.GetExpression().Invoke(card);
				}
			}

			return true;
		}

		/// <summary>
		/// Returns false only for a CannotGainHPStatusEffect whose target criteria match the card.
		/// With no target criteria, every card may gain HP.
		/// </summary>
		public bool AskIfCardCanGainHP(Card card)
		{
			if (StatusEffect is CannotGainHPStatusEffect)
			{
				CannotGainHPStatusEffect typed = (StatusEffect as CannotGainHPStatusEffect);

				if (typed.TargetCriteria.HasCriteria)
				{
					return !typed.TargetCriteria.GetExpression().Invoke(card);
				}
			}
			return true;
		}

        /// <summary>
        /// Returns the card source of an indestructible MakeTargetStatusEffect that covers the
        /// card, so the caller learns what protects it. Null means this effect grants no
        /// protection.
        /// </summary>
        public Card AskIfCardIsIndestructible(Card card)
        {
            if (StatusEffect is MakeTargetStatusEffect)
            {
                MakeTargetStatusEffect typed = (StatusEffect as MakeTargetStatusEffect);

                if (typed.IsIndustrible && typed.CardsToMakeTargets.GetExpression().Invoke(card))
                {
                    return typed.CardSource;
                }
            }

            return null;
        }

		/// <summary>
		/// T is compared exactly, so only PlayCardAction and UsePowerAction can be blocked. Effects
		/// without turn taker criteria never block.
		/// </summary>
		public bool CanPerformAction<T>(TurnTakerController ttc) where T : GameAction
		{
			if (typeof(T) == typeof(PlayCardAction) && StatusEffect is CannotPlayCardsStatusEffect)
			{
				CannotPlayCardsStatusEffect typed = (StatusEffect as CannotPlayCardsStatusEffect);
				var turnTakerCriteria = typed.TurnTakerCriteria.GetExpression();
				if (typed.TurnTakerCriteria.HasCriteria
					&& turnTakerCriteria.Invoke(ttc.TurnTaker))
				{
					return false;
				}
			}
			else if (typeof(T) == typeof(UsePowerAction)
				&& StatusEffect is CannotUsePowersStatusEffect)
			{
				CannotUsePowersStatusEffect typed = (StatusEffect as CannotUsePowersStatusEffect);
				var turnTakerCriteria = typed.TurnTakerCriteria.GetExpression();
				if (typed.TurnTakerCriteria.HasCriteria
					&& turnTakerCriteria.Invoke(ttc.TurnTaker))
				{
					return false;
				}
			}

			return true;
		}

		public bool CanPlayCard(Card card)
		{
			// The turn taker criteria are tested against the card's owner. Empty card criteria
			// then block every card of that owner, while present card criteria block only matching
			// cards.
			if (StatusEffect is CannotPlayCardsStatusEffect)
			{
				CannotPlayCardsStatusEffect typed = (StatusEffect as CannotPlayCardsStatusEffect);
				var turnTakerCriteria = typed.TurnTakerCriteria.GetExpression();
				if (turnTakerCriteria.Invoke(card.Owner))
				{
					if (typed.CardCriteria.HasCriteria)
					{
						if (typed.CardCriteria.GetExpression().Invoke(card))
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Searches in a fixed order: the source criteria (specific card, environment, villain),
		/// then the target criteria in the same order. For example, an effect naming only a
		/// specific target card returns that card's owner. Only HasValue is checked on
		/// IsEnvironment and IsVillain, not the value itself. If no branch returns, the owner of
		/// the effect's card source is used.
		/// </summary>
		public TurnTaker FindAssociatedTurnTaker(GameController gameController)
		{
			if (StatusEffect is DealDamageStatusEffect)
			{
				DealDamageStatusEffect typed = (StatusEffect as DealDamageStatusEffect);

				if (typed.SourceCriteria.IsSpecificCard != null)
				{
					return typed.SourceCriteria.IsSpecificCard.Owner;
				}
				else if (typed.SourceCriteria.IsEnvironment.HasValue)
				{
					return gameController.FindEnvironmentTurnTakerController().TurnTaker;
				}
				else if (typed.SourceCriteria.IsVillain.HasValue)
				{
					// Takes the first villain turn taker controller found.
					return gameController.FindVillainTurnTakerControllers(true).FirstOrDefault().TurnTaker;
				}
				else if (typed.TargetCriteria.IsSpecificCard != null)
				{
					return typed.TargetCriteria.IsSpecificCard.Owner;
				}
				else if (typed.TargetCriteria.IsEnvironment.HasValue)
				{
					return gameController.FindEnvironmentTurnTakerController().TurnTaker;
				}
				else if (typed.TargetCriteria.IsVillain.HasValue)
				{
					return gameController.FindVillainTurnTakerControllers(true).FirstOrDefault().TurnTaker;
				}
			}
			else if (StatusEffect is PlayCardStatusEffect)
			{
				PlayCardStatusEffect typed = (StatusEffect as PlayCardStatusEffect);

				if (typed.TurnTakerCriteria.IsSpecificTurnTaker != null)
				{
					return typed.TurnTakerCriteria.IsSpecificTurnTaker;
				}
				else if (typed.TurnTakerCriteria.IsEnvironment.HasValue)
				{
					return gameController.FindEnvironmentTurnTakerController().TurnTaker;
				}
				else if (typed.TurnTakerCriteria.IsVillain.HasValue)
				{
					return gameController.FindVillainTurnTakerControllers(true).FirstOrDefault().TurnTaker;
				}
			}
			else if (StatusEffect is PhaseChangeStatusEffect)
			{
				PhaseChangeStatusEffect typed = (StatusEffect as PhaseChangeStatusEffect);

				if (typed.ActualToTurnPhaseCriteria.TurnTaker != null)
				{
					return typed.ActualToTurnPhaseCriteria.TurnTaker;
				}
			}

			return StatusEffect.CardSource.Owner;
		}

		/// <summary>
		/// True only for an ActivateEffectStatusEffect that belongs to this exact turn taker and
		/// whose effect name is an ordinal string match.
		/// </summary>
		public bool AskIfActivatesEffect(TurnTakerController ttc, string effect)
		{
			if (StatusEffect is ActivateEffectStatusEffect)
			{
				ActivateEffectStatusEffect typed = (StatusEffect as ActivateEffectStatusEffect);

				if (ttc.TurnTaker == typed.TurnTaker
					&& effect == typed.EffectName)
				{
					return true;
				}
			}
			return false;
		}

		public void AddTrigger(ITrigger trigger)
		{
			Triggers.Add(trigger);
		}

		/// <summary>
		/// List.Remove drops only the first equal entry, so a trigger added twice needs two
		/// removals.
		/// </summary>
		public void RemoveTrigger(ITrigger trigger)
		{
			Triggers.Remove(trigger);
		}

        public override string ToString()
        {
            // Triggers prints through List's ToString, which gives the type name, not the
            // elements.
            return string.Format("[StatusEffectController: StatusEffect={0}, Triggers={1}]", StatusEffect, Triggers);
        }

    }
}
