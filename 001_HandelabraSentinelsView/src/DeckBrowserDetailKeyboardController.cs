/*
 * Declares a KeyboardController subclass that adds no members of its own.
 */
namespace Handelabra.Sentinels.View
{
    public class DeckBrowserDetailKeyboardController : KeyboardController
    {
    }
}
