/*
 * Abstract base for actions that change a pending DealDamageAction. It stores the damage being
 * modified, and subclasses apply their change in ModifyDamage.
 */
using System;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public abstract class ModifyDealDamageAction : GameAction
    {
        public DealDamageAction DealDamageAction { get; private set; }

        public abstract void ModifyDamage();

        public ModifyDealDamageAction(GameController gameController, DealDamageAction dealDamage)
            : base(gameController)
        {
            DealDamageAction = dealDamage;
        }

        public ModifyDealDamageAction(CardSource cardSource, DealDamageAction dealDamage)
            : this(cardSource.GameController, dealDamage)
        {
            this.CardSource = cardSource;
        }

        /// <summary>
        /// True only when the modifying card satisfies first and the damage target satisfies
        /// second. Without a CardSource the result is false, never null.
        /// </summary>
        public override bool? DoesFirstCardAffectSecondCard(Func<Model.Card, bool> first, Func<Model.Card, bool> second)
        {
            bool matchingCriteria = false;

            if (CardSource != null)
            {
                matchingCriteria = first(CardSource.Card) && second(DealDamageAction.Target);
            }

            return matchingCriteria;
        }
    }
}
