/*
 * Abstract base for actions that change a pending damage deal by an integer amount, fixed at
 * construction; subclasses decide how the amount is applied.
 */
namespace Handelabra.Sentinels.Engine.Controller
{
    public abstract class AdjustDamageAmountAction : ModifyDealDamageAction
    {
        public AdjustDamageAmountAction(GameController gameController, DealDamageAction dealDamage, int adjustmentAmount) 
            : base(gameController, dealDamage)
        {
            AdjustmentAmount = adjustmentAmount;
        }

        /// <summary>
        /// Takes the game controller from the card source, then records that source.
        /// </summary>
        public AdjustDamageAmountAction(CardSource cardSource, DealDamageAction dealDamage, int adjustmentAmount)
            : this(cardSource.GameController, dealDamage, adjustmentAmount)
        {
            this.CardSource = cardSource;
        }

        public int AdjustmentAmount { get; private set; }
    }
}
