/*
 * Records that a turn taker may activate effects of a named kind. It holds both values from
 * construction and turns them into a one-line description for display. It reports that it
 * generates no triggers.
 */
using System;
using System.Reflection;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class ActivateEffectStatusEffect : StatusEffect
    {
        public ActivateEffectStatusEffect(TurnTaker turnTaker, string effectName)
        {
            TurnTaker = turnTaker;
            EffectName = effectName;
        }

        [Obfuscation(Exclude = true)]
        public TurnTaker TurnTaker
        {
            get;
            private set;
        }

        [Obfuscation(Exclude = true)]
        public string EffectName
        {
            get;
            private set;
        }

        public override bool GeneratesTriggers
        {
            get { return false; }
        }

        public override string ToString()
        {
            // The base sentence fills in the turn taker's name and the effect name as given, e.g.
            // "X may activate {gazelle} effects.".
            string result = string.Format("{0} may activate {1} effects.", TurnTaker.Name, EffectName);

            // Only a turn taker with this one name gets an extra suffix, and only for three effect
            // names; any other effect name leaves the base sentence.
            if (TurnTaker.Name == "Guise")
            {
                if (EffectName == "{crocodile}")
                {
                    result += " [b]snap snap![/b]";
                }
                else if (EffectName == "{gazelle}")
                {
                    result += " [b]zoom zoom![/b]";
                }
                else if (EffectName == "{rhinoceros}")
                {
                    result += " [b]stomp stomp![/b]";
                }
            }
            return result;
        }
    }
}
