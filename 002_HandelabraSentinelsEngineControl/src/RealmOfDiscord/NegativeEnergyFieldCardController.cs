/*
 * Whenever another card enters play by being played rather than put into play, this card deals 1
 * infernal damage to the H highest-HP targets. Any card is an eligible target.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;


namespace Handelabra.Sentinels.Engine.Controller.RealmOfDiscord
{
    public class NegativeEnergyFieldCardController : DistortionCardController
    {
        public NegativeEnergyFieldCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHighestHP(1, () => this.H, null, null);
        }

        public override void AddTriggers()
        {
            // Excluding its own entry keeps the card from firing when it is played itself. The
            // trigger runs after the other card has entered.
            base.AddTrigger<CardEntersPlayAction>((CardEntersPlayAction p) => p.CardEnteringPlay != base.Card && !p.IsPutIntoPlay, (CardEntersPlayAction p) => this.DealDamageToHighestHP(base.Card, 1, (Card c) => true, 1, DamageType.Infernal, false, false, null, this.H, null, null, false), TriggerType.DealDamage, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
        }
    }
}
