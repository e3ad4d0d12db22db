/*
 * When the game starts, this puts the named card into play and shuffles the deck, so the team
 * begins with that card already out.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheOperativeTeam
{
    public class TheOperativeTeamTurnTakerController : TurnTakerController
    {
        public TheOperativeTeamTurnTakerController(TurnTaker turnTaker, GameController gameController) : base(turnTaker, gameController)
        {
        }

        public override IEnumerator StartGame()
        {
            yield return base.GameController.StartCoroutine(base.PutCardIntoPlay_ShuffleDeck("IaidoPractitioner"));
        }
    }
}
