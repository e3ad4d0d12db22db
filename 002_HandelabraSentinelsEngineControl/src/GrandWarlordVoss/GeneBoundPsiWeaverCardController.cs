/*
 * Gene-bound card dealing 2 psychic damage to every hero at the end of its deck's turn, and immune
 * to psychic damage itself.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
	public class GeneBoundPsiWeaverCardController : GeneBoundCardController
	{
		
		public GeneBoundPsiWeaverCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			DamageType = DamageType.Psychic;

            DamageAmount = 2;

            DamageAllHeroes = true;
		}

	}
}
