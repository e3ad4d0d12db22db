using System.Collections;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Plays the component's sound when tokens were actually removed; the pool labels on the
    /// cards update themselves.
    /// </summary>
    public class UIRemoveTokensFromPoolAction : UIGameAction
    {
        public override bool ImplementsDidApplyActionChanges { get { return true; } }
        public override IEnumerator DidApplyActionChanges()
        {
            RemoveTokensFromPoolAction action = gameAction as RemoveTokensFromPoolAction;
            if (action.NumberOfTokensActuallyRemoved > 0)
            {
                PlaySoundEffect();
            }
            yield return null;
        }
    }
}
