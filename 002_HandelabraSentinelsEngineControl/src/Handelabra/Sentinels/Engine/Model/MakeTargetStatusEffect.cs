/*
 * Status effect that turns cards matching CardsToMakeTargets into targets with MaximumHitPoints,
 * optionally indestructible. It reports that it performs an immediate action and generates no
 * triggers. ReplaceReferences keeps the card criteria current after a card swap, and ToString
 * builds a sentence whose grammar follows whether the criteria are singular.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// Status effect for making matching cards into targets with a maximum HP.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    [Serializable]
    public class MakeTargetStatusEffect : StatusEffect
    {
        [Obfuscation(Exclude = true)]
        public CardCriteria CardsToMakeTargets { get; private set; }

        [Obfuscation(Exclude = true)]
        public int MaximumHitPoints { get; private set; }

        [Obfuscation(Exclude = true)]
        public bool IsIndustrible { get; private set; }

        public override bool PerformsImmediateAction
        {
            get
            {
                return true;
            }
        }

        public MakeTargetStatusEffect(int hitPoints, bool isIndestructible = false) : base()
        {
            CardsToMakeTargets = new CardCriteria();
            MaximumHitPoints = hitPoints;
            IsIndustrible = isIndestructible;
        }

        public override string ToString()
        {
            // Empty when not indestructible, so that slot in the format adds no stray word or
            // space.
            string innocentString = IsIndustrible ? "indestructible " : "";

            string isString = "are";
            string targetString = "targets";
            // Singular criteria switch the verb, article and noun. For example, a single
            // indestructible card with 5 HP reads "<card> is an indestructible target with a
            // maximum HP of 5.", while plural criteria read "<cards> are targets with a maximum HP
            // of 5.". "an" is used only before "indestructible", which starts with a vowel.
            if (CardsToMakeTargets.IsSingular())
            {
                if (IsIndustrible)
                {
                    isString = "is an";
                }
                else
                {
                    isString = "is a";
                }
                targetString = "target";
            }

            return string.Format("{0} {1} {2}{3} with a maximum HP of {4}.", CardsToMakeTargets, isString, innocentString, targetString, MaximumHitPoints);
        }

        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            base.ReplaceReferences(fromCard, toCard);
            // The card criteria are updated after the base, so a swapped card still matches.
            CardsToMakeTargets.ReplaceReferences(fromCard, toCard);
        }

        public override bool GeneratesTriggers
        {
            get
            {
                return false;
            }
        }
    }
}
