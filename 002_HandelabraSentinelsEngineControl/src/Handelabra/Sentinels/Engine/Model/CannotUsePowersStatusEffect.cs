/*
 * Stops matching turn takers from using matching powers, with the matching inherited from
 * UsePowerStatusEffect; only the display text is defined here.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    [Serializable]
    public class CannotUsePowersStatusEffect : UsePowerStatusEffect
    {
        public CannotUsePowersStatusEffect() : base()
        {
        }

        public override string ToString()
        {
            // With no card criteria set, UsePowerCriteria renders as "powers", giving "<turn
            // takers> cannot use powers."
            return (string.Format("{0} cannot use {1}.", TurnTakerCriteria, UsePowerCriteria)).TrimExtraSpaces();
        }
    }
}
