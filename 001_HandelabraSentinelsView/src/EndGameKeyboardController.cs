/*
 * Declares no members of its own and acts purely as the KeyboardController it extends.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class EndGameKeyboardController : KeyboardController
	{	
    }
}
