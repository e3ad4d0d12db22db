using System.Collections;

using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// Uses one power of a card, updating its remaining-uses count, journal and power-preparation
    /// bookkeeping around the power's own coroutine.
    /// </summary>
    public class UsePowerAction : GameAction
    {
        public UsePowerAction(GameController gameController, Power power, bool canBeCancelled = true)
            : base(gameController)
        {
            Power = power;
            CanBeCancelled = canBeCancelled;
        }

        public UsePowerAction(CardSource cardSource, Power power, bool canBeCancelled = true)
            : this(cardSource.GameController, power, canBeCancelled)
        {
            this.CardSource = cardSource;
        }

        public Power Power{ get; set; }

        public override string ToString()
        {
            string name = Power.CardController.Card.Title;
            // The hero's name is preferred over the card title when the power has a turn taker
            // controller.
            if (Power.TurnTakerController != null)
            {
                name = Power.TurnTakerController.Name;
            }
            return string.Format("[UsePower: Source={0}, Hero={1}, Power={2}]", SourceString, name, Power);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Don't allow powers for incapacitated heroes
            if (Power.CardController.HeroTurnTakerController != null && Power.CardController.HeroTurnTakerController.HeroTurnTaker.IsIncapacitatedOrOutOfGame)
            {
                // The action still succeeds but does nothing beyond this log entry.
                Log.Debug(Power.CardController.HeroTurnTakerController.HeroTurnTaker.Name + " is incapacitated and cannot use powers.");
            }
            else
            {
                string name = Power.CardController.Card.Title;
                if (Power.TurnTakerController != null)
                {
                    name = Power.TurnTakerController.Name;
                }
                Log.Debug(LogName.GameController, string.Format("{0} uses the power on {1}.", name, Power.Title));

                // Record that the power has been used
                Power.NumberOfUses--;

                // With no card source, null is passed as the card to exclude.
                Card excludeSourceCard = this.CardSource == null ? null : this.CardSource.Card;
                HeroTurnTaker powerSourceHero = null;
                if (Power.TurnTakerController != null && Power.TurnTakerController.TurnTaker.IsHero)
                {
                    // The power is credited to a hero only when its turn taker is a hero;
                    // otherwise null is recorded.
                    powerSourceHero = Power.TurnTakerController.TurnTaker.ToHero();
                }
                // NumberOfUses is recorded after the decrement above, so the journal holds the
                // remaining count.
                GameController.Game.Journal.RecordUsePower(Power.CardController.CardWithoutReplacements, Power.Index, Power.NumberOfUses, Power.CardSource.Card, powerSourceHero, Power.IsContributionFromCardSource, Power.CardController.CardWithoutReplacements.PlayIndex, Power.CardSource.Card.PlayIndex, excludeSourceCard);

                // Update the count as if the card using this power is doing it. This affects things like increased power effects.
                // This isn't necessary for powers used by non-card sources, like turn takers.
                if (ShouldPreparePower())
                {
                    Power.CardSource.CardController.PrepareToUsePower(Power);
                }

                // Tell the card controller that they've started using the power
                // This gives the card controller the opportunity to change actions
                Power.CardController.AddActionSource(this);

                // The power's effect is its coroutine, run below while this action is registered
                // as an action source.
                IEnumerator usePowerE = Power.Method;
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(usePowerE);
                }
                else
                {
                    GameController.ExhaustCoroutine(usePowerE);
                    yield return null;
                }

                // Tell the card controller that they've stopped using the power
                Power.CardController.RemoveActionSource(this);

                // Done using the power, decrement the count
                if (ShouldPreparePower())
                {
                    // Paired with PrepareToUsePower above; the same condition is tested so the two
                    // calls always match.
                    Power.CardSource.CardController.FinishUsingPower(Power);
                }
            }
        }

        /// <summary>
        /// A power with no card source or no card source controller skips the prepare and finish
        /// calls.
        /// </summary>
        private bool ShouldPreparePower()
        {
            return Power.CardSource != null && Power.CardSource.CardController != null;
        }
    }
}
