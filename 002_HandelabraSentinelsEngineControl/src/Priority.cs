/*
 * Four priority levels, from Critical down to Low.
 */
namespace Handelabra.Sentinels.Engine.Controller
{
    public enum Priority
    {
        Critical,
        High,
        Medium,
        Low
    }
}
