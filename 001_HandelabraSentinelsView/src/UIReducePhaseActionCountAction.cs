/*
 * Adds no behaviour to UIGameAction for this action type.
 */
namespace Handelabra.Sentinels.View
{
    public class UIReducePhaseActionCountAction : UIGameAction
    {
    }
}
