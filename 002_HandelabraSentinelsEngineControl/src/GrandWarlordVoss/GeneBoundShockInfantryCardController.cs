/*
 * Configures the shared gene-bound minion behaviour in the base controller to deal 3 lightning
 * damage aimed at the highest-HP hero, and shows that target in the card's extra text.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
    public class GeneBoundShockInfantryCardController : GeneBoundCardController
    {
        public GeneBoundShockInfantryCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			DamageType = Model.DamageType.Lightning;
			DamageAmount = 3;
			DamageHighestHero = true;
			SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
		}
    }
}
