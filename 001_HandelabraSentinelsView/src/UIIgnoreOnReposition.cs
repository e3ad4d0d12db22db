/*
 * Empty marker component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIIgnoreOnReposition : MonoBehaviour
    {
    }
}
