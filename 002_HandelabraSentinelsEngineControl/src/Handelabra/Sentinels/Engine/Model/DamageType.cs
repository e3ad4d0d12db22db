/*
 * Eleven damage kinds, listed alphabetically from Cold to Toxic.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    public enum DamageType
    {
        Cold,
        Energy,
        Fire,
        Infernal,
        Lightning,
        Melee,
        Projectile,
        Psychic,
        Radiant,
        Sonic,
        Toxic
    }
}
