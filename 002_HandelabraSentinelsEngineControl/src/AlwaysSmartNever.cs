/*
 * Three-way setting with Always, Smart and Never values.
 */
namespace Handelabra.Sentinels.Engine.Controller
{
    public enum AlwaysSmartNever
    {
        Always,
        Smart,
        Never
    }
}
