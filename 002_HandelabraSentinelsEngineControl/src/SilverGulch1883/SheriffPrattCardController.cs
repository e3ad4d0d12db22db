/*
 * Through its base class, deals 3 projectile damage at its deck's end of turn to the one lowest-HP
 * villain or gunman target, which the special string shows players.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.SilverGulch1883
{
	public class SheriffPrattCardController : GunmanAndTheLawCardController
	{
		
		public SheriffPrattCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, (Card c) => c.IsVillain || c.IsGunman, 3, 1)
		{
			SpecialStringMaker.ShowLowestHP(1, null, new LinqCardCriteria((Card c) => c.IsVillain || c.IsGunman, "villain or gunman", true, false, null, null));
		}
	}
}
