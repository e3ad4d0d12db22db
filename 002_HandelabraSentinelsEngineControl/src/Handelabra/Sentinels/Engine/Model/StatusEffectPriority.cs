/*
 * Three status effect priority levels, with High declared first.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    public enum StatusEffectPriority
    {
        High,
        Medium,
        Low
    }
}
