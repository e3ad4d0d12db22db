/*
 * After the villain character card deals 5 or more damage that lands, the top villain card is
 * played with a message.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine;

namespace Handelabra.Sentinels.Engine.Controller.PlagueRat
{
    public class ShadowyAmbushCardController : CardController
    {
        public ShadowyAmbushCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        } //constructor

		/// <summary>
		/// A hit of 4 does nothing, while a hit of 5 triggers the play.
		/// </summary>
		public override void AddTriggers()
		{
			// Play the top card of the villain deck.
			AddTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard) && dd.Amount >= 5 && dd.DidDealDamage, PlayTheTopCardOfTheVillainDeckWithMessageResponse, TriggerType.PlayCard, TriggerTiming.After);
		}
	} //class
}
