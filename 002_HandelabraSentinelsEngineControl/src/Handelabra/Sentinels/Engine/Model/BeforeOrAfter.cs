/*
 * Two-valued choice, with Before declared ahead of After.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    public enum BeforeOrAfter
    {
        Before,
        After
    }
}
