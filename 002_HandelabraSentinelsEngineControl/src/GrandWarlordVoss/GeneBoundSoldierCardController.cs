/*
 * Configures the shared gene-bound minion behaviour in the base controller to deal 2 projectile
 * damage aimed at the highest-HP hero, and shows that target in the card's extra text.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
    public class GeneBoundSoldierCardController : GeneBoundCardController
    {
        public GeneBoundSoldierCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			DamageType = Model.DamageType.Projectile;
			DamageAmount = 2;
			DamageHighestHero = true;
			SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
		}
    }
}
