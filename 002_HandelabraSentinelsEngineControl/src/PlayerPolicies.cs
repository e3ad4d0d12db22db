/*
 * Holds one public AlwaysSmartNever field for each kind of choice the engine can settle
 * automatically for a player. Every field starts at Smart, and callers change them directly.
 */
namespace Handelabra.Sentinels.Engine.Controller
{
    public class PlayerPolicies
    {
        public AlwaysSmartNever AutoDrawCards = AlwaysSmartNever.Smart;
        public AlwaysSmartNever AutoDecideGainHPOrder = AlwaysSmartNever.Smart;
        public AlwaysSmartNever AutoMakeTargets = AlwaysSmartNever.Smart;
        public AlwaysSmartNever AutoDecideHandDiscardOrder = AlwaysSmartNever.Smart;
        public AlwaysSmartNever AutoOptionalRedirectOrder = AlwaysSmartNever.Smart;
        public AlwaysSmartNever AutoActivateNaturalistEffects = AlwaysSmartNever.Smart;
    }
}
