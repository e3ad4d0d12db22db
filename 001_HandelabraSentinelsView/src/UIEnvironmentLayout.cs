/*
 * Subclasses the shared turn-taker layout without adding any behavior; its Start method is empty.
 */
using UnityEngine;
using Holoville.HOTween;
using Handelabra;

using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class UIEnvironmentLayout : UITurnTakerLayout
    {

        // ReSharper disable once UnusedMember.Local
        void Start () {
	    }
    }
}
