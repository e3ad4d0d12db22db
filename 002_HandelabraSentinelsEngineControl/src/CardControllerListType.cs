namespace Handelabra.Sentinels.Engine.Controller
{
	/// <summary>
	/// Enumerates the types of cards that have custom logic attached to them.
	/// </summary>
    public enum CardControllerListType
    {
        /// <summary>
        /// Each value names one kind of custom card logic, so a card can be listed under every kind
        /// it uses.
        /// </summary>
        ActivatesEffects,
        AddsPowers,
        ChangesPhaseOrder,
        ChangesTurnTakerOrder,
        MakesIndestructible,
        ReplacesCards,
        ReplacesCardSource,
        ReplacesTurnTakerController,
        ModifiesKeywords,
        ModifiesDeckKind
    }
}
