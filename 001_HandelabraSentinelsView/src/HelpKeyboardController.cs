/*
 * A KeyboardController subclass whose Start and Update hooks are defined but do nothing.
 */
using UnityEngine;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class HelpKeyboardController : KeyboardController
    {
        void Start()
        {

        }

        void Update()
        {

        }
    }
}
