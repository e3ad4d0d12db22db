/*
 * Declares a KeyboardController subclass that adds no members of its own.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class GameViewKeyboardController : KeyboardController
    {
    }
}
