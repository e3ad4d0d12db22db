/*
 * Six turn phases, declared in order from Start to End.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    public enum Phase
    {
        Start,
        DrawCard,
        PlayCard,
        UseIncapacitatedAbility,
        UsePower,
        End
    }
}
