/*
 * Controls the Shu god card. On Elements or Sun, every non-hero target regains 1 HP. While the
 * card is not flipped, Shu is immune to melee and projectile damage. While incapacitated, at the
 * start of its turn-taker's turns it plays the top card of the environment deck with a message.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public class ShuCardController : EnneadGodCharacterCardController
    {
        public ShuCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The filter is only !c.IsHero, so villain and environment targets both regain 1.
            AddSymbolAction(new string[] { Elements, Sun }, () => GainHP(
                this.DecisionMaker,
                c => !c.IsHero,
                1
            ), new TriggerType[] { TriggerType.GainHP, TriggerType.EnneadElementsEffect, TriggerType.EnneadSunEffect});
        }

        public override void AddSideTriggers()
        {
            if (!Card.IsFlipped)
            {
                // Immunity applies only to damage whose target is Shu's own card and whose type is
                // melee or projectile.
                AddSideTrigger(AddImmuneToDamageTrigger(dda => dda.Target == Card && (dda.DamageType == DamageType.Melee || dda.DamageType == DamageType.Projectile)));
            }
            base.AddSideTriggers();
        }

        protected override ITrigger AddIncapacitatedTrigger()
        {
            // The lambda forwards the phase-change action to the shared environment-play response.
            return this.AddStartOfTurnTrigger(tt => tt == TurnTaker, p => PlayTheTopCardOfTheEnvironmentDeckWithMessageResponse(p), TriggerType.PlayCard);
        }
    }
}
