namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// An enumeration representing the tpes of decisions to make
    /// </summary>
    public enum SelectionType
    {
        /// <summary>
        /// Decision kinds; the value tells the UI and any auto-decider what the choice is about.
        /// None means no particular kind.
        /// </summary>
        None,
        ActivateAbility,
        ActivateFilter,
        ActivateGazelleEffect,
        ActivateRhinocerosEffect,
        ActivateCrocodileEffect,
        AddTokens,
        AmbiguousDecision,
        CannotPlayCards,
        CardToDealDamage,
        CharacterCard,
        ChoosePhaseOrder,
        DamageType,
        DealDamage,
        DealDamageAllMagicNumber,
        DealDamageAfterUsePower,
        DealDamageSelf,
        DestroyCard,
        DrawCard,
        DiscardAndDrawCard,
        DiscardCard,
        DiscardFromDeck,
        DiscardHand,
        DiscardCardsToNoEffect,
        DiscardCardsNoRedirect,
        DiscardCardToRedirectToCardSource,
        DrawExtraCard,
        EnneadAnkhEffect,
        EnneadElementsEffect,
        EnneadSunEffect,
        FewestCardsInPlay,
        FewestCardsInPlayArea,
        FinalDamageType,
        FlipCardFaceDown,
        FlipCardFaceUp,
        GainHP,
        GainHPAndUsePower,
        GetWhatYouWereLookingFor,
        GiveHighFive,
        HandsUpYellWoo,
        HeroCharacterCard,
        HeroToDealDamage,
        HighestHP,
        IncreaseGainHP,
        IncreaseDamage,
        LowestHP,
        MakeDecision,
        MakeTarget,
        ModifyDamageAmount,
        MostCardsInHand,
        MostCardsInPlay,
        MostCardsInTrash,
        MostOngoingCardsInPlay,
        MoveCard,
        MoveCardBelowCard,
        MoveCardFaceDownToVillainPlayArea,
        MoveCardFaceDownToYourPlayArea,
        MoveCardFromUnderCard,
        MoveCardNextToCard,
        MoveCardOnDeck,
        /// <summary>
        /// Used by this hero's power for moving an environment card to the bottom of its deck.
        /// </summary>
        MoveCardOnBottomOfDeck,
        MoveUnderThisCard,
        MoveCardToHand,
        MoveCardToHandFromBottomOfDeck,
        MoveCardToHandFromTrash,
        MoveCardToPlayArea,
        MoveCardToTrash,
        MoveCardToUnderCard,
        MoveCardAboveCard,
        MoveDeckToTrash,
        MoveTrashToDeck,
        PlayCard,
        /// <summary>
        /// Used when a card may be played now or not at all.
        /// </summary>
        PlayCardNowOptional,
        /// <summary>
        /// Used when choosing a card to play or a play area.
        /// </summary>
        PlayCardOrPlayArea,
        PlayBottomCard,
        PlayBottomCardOfVillainDeck,
        PlayBottomCardOfEnvironmentDeck,
        PlayDrawOrDiscard,
        PlayExtraCard,
        PlayTopCard,
        PlayTopCardOfVillainDeck,
        PlayTopCardOfEnvironmentDeck,
        PlayTopCardOfVillainDeckAndEnvironmentDeck,
        PreventDamage,
        PutIntoPlay,
        PutUnderCardIntoPlay,
        RedirectDamage,
        RedirectDamageDirectedAtTarget,
        RedirectNextDamage,
        ReduceDamageTaken,
        RemoveCardFromGame,
        RemoveTokens,
        RemoveTokensToNoEffect,
        RemoveTokensNoRedirect,
        RemoveTokensAndRedirectDamage,
        ReturnToHand,
        ReturnToDeck,
        RevealCards,
        RevealCardsFromDeck,
        SearchDeck,
        SearchLocation,
        SearchTrash,
        NaturalistForm,
        /// <summary>
        /// Used when the choice is between whole options, such as the two options of a power.
        /// </summary>
        SelectFunction,
        SelectKeyword,
        SelectTarget,
        SelectTargetFriendly,
        SelectTargetNoDamage,
        SetHP,
        ShuffleCardIntoDeck,
        ShuffleDeck,
        ShuffleEnvironmentDeck,
        ShuffleTargetDeck,
        ShuffleVillainDeck,
        ShuffleTrashIntoDeck,
        ShuffleTopCardOfDeckIntoVillainDeck,
        SkipTurn,
        SwitchSize,
        TopOrBottomOfLocation,
        /// <summary>
        /// Used when the choice is a turn taker, such as which player plays a card.
        /// </summary>
        TurnTaker,
        UnincapacitateHero,
        UseIncapacitatedAbility,
        UsePower,
        UsePowerTwice,
        UsePowerAgain,
        /// <summary>
        /// Used when the card to destroy is a target.
        /// </summary>
        DestroyTarget,
        /// <summary>
        /// Used when choosing the target that redirected damage goes to.
        /// </summary>
        RedirectTarget,
        /// <summary>
        /// Used when choosing a target whose HP is lowered.
        /// </summary>
        DecreaseHP,
        /// <summary>
        /// Used when moving a card from play to its trash.
        /// </summary>
        MoveCardToTrashFromPlay
    }
}
