/*
 * Static helpers report whether Escape or Menu was released this frame using Unity key-up input,
 * next to one shared public flag.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class AndroidHelper
    {
        public static bool WasBackButtonHandledInUpdate = false;

        public static bool IsBackButtonPressed()
        {
            return Input.GetKeyUp(KeyCode.Escape);
        }

        public static bool IsMenuButtonPressed()
        {
            return Input.GetKeyUp(KeyCode.Menu);
        }
    }
}
