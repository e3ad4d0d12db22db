/*
 * Has a hero play air guitar. On success it writes only a debug log line naming the guitarist, and
 * no game state changes. Both constructors set the guitarist, and the one that takes a CardSource
 * also records it.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class PlayAirGuitarAction : GameAction
    {
        public HeroTurnTakerController Guitarist { get; private set; }

        public PlayAirGuitarAction(GameController gameController, HeroTurnTakerController guitarist)
            : base(gameController)
        {
            Guitarist = guitarist;
        }

        public PlayAirGuitarAction(CardSource cardSource, HeroTurnTakerController guitarist)
            : this(cardSource.GameController, guitarist)
        {
            this.CardSource = cardSource;
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            Log.Debug(Guitarist.Name + " plays air guitar! " + "DIIII -didli- DIIII -didli- DI DI DI DIIIIIII!!!");
            yield return null;
        }
    }
}
