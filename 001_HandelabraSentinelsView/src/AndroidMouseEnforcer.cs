/*
 * A component holding only a toggle-button flag, which requires a UICamera on the same object.
 */
using Handelabra;
using UnityEngine;

namespace Handelabra.Sentinels.View 
{
    [RequireComponent(typeof(UICamera))]
    public class AndroidMouseEnforcer : MonoBehaviour
    {
        public bool ShowToggleButton = false;
    }

}
