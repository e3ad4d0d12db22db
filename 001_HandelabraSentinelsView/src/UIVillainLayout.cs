/*
 * Reuses all of UITurnTakerLayout's behaviour, adding only an empty Start.
 */
using UnityEngine;
using Handelabra.Sentinels.View;

namespace Handelabra.Sentinels.View
{
    public class UIVillainLayout : UITurnTakerLayout
    {
        void Start()
        {

        }
    }
}
