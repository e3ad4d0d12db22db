/*
 * Carries one player's answer to a decision between clients as a Photon Hashtable and applies it
 * to the local decision object. ToHashtable writes the base fields and the decision identifier,
 * then only the parts that are set: the index when it is not null and each flag only when it is
 * true. The Hashtable constructor mirrors this, so a missing key reads back as null or false.
 * Update merges a newer answer for the same decision, and Apply turns the index and flags into a
 * choose, skip or auto-decide call.
 */
namespace Handelabra.Sentinels.View
{
    using System;
    using UnityEngine;
    using ExitGames.Client.Photon;
    using Handelabra.Sentinels.Engine.Controller;

    public class RemoteDecisionAnswer : BaseRemoteRequest
    {
        public RemoteDecisionAnswer(string decisionIdentifier, int? answerIndex, bool autoDecided, bool skipped, int playerID, bool isUnilateral, bool isUnilateralForAnotherPlayer) : base(playerID)
        {
            DecisionIdentifier = decisionIdentifier;
            AnswerIndex = answerIndex;
            AutoDecided = autoDecided;
            Skipped = skipped;
            IsUnilateral = isUnilateral;
            IsUnilateralForAnotherPlayer = isUnilateralForAnotherPlayer;
        }

        public RemoteDecisionAnswer(Hashtable hash) : base(hash)
        {
            // ToHashtable always writes the identifier key, so it is read without a presence
            // check.
            DecisionIdentifier = (string)hash[DecisionIdentifierKey];
            if (hash.ContainsKey(AnswerIndexKey)) {
                AnswerIndex = (int?)hash[AnswerIndexKey];
            }
            if (hash.ContainsKey(AutoDecidedKey)) {
                AutoDecided = (bool)hash[AutoDecidedKey];
            }
            if (hash.ContainsKey(SkippedKey)) {
                Skipped = (bool)hash[SkippedKey];
            }
            if (hash.ContainsKey(IsUnilateralKey)) {
                IsUnilateral = (bool)hash[IsUnilateralKey];
            }
            if (hash.ContainsKey(IsUnilateralForAnotherPlayerKey)) {
                IsUnilateralForAnotherPlayer = (bool)hash[IsUnilateralForAnotherPlayerKey];
            }
        }

        public string DecisionIdentifier { get; private set; }
        public int? AnswerIndex { get; private set; }
        public bool AutoDecided { get; private set; }
        public bool Skipped { get; private set; }
        public bool IsUnilateral { get; private set; }
        public bool IsUnilateralForAnotherPlayer { get; private set; }
        
        public override Hashtable ToHashtable()
        {
            var hash = base.ToHashtable();
            hash[DecisionIdentifierKey] = DecisionIdentifier;
            
            // Unset values are left out, and the reading constructor falls back to null or false
            // for any key it does not find.
            if (AnswerIndex != null) {
                Debug.Log("Sending Answer Index: " + AnswerIndex.Value);
                hash[AnswerIndexKey] = AnswerIndex.Value;
            }
            
            if (AutoDecided) {
                hash[AutoDecidedKey] = AutoDecided;
            }
            
            if (Skipped) {
                hash[SkippedKey] = Skipped;
            }
            
            if (IsUnilateral) {
                hash[IsUnilateralKey] = IsUnilateral;
            }
            
            if (IsUnilateralForAnotherPlayer) {
                hash[IsUnilateralForAnotherPlayerKey] = IsUnilateralForAnotherPlayer;
            }
            
            return hash;
        }

        /// <summary>
        /// Only the answer fields are copied, and only when both answers refer to the same
        /// decision. The player ID held by the base class stays as it was.
        /// </summary>
        public void Update(RemoteDecisionAnswer answer)
        {
            if (DecisionIdentifier == answer.DecisionIdentifier) {
                AnswerIndex = answer.AnswerIndex;
                AutoDecided = answer.AutoDecided;
                Skipped = answer.Skipped;
                IsUnilateral = answer.IsUnilateral;
                IsUnilateralForAnotherPlayer = answer.IsUnilateralForAnotherPlayer;
            } else {
                Debug.LogWarning("Not updating RemoteDecisionAnswer with mismatched decision identifier.");
            }
        }

        public void Apply(IDecision decision)
        {
            Debug.Log("Remote decision has been answered, applying it locally: " + this);
            // Negative indexes encode the answers that are not a choice: -1 needs Skipped and -2
            // needs AutoDecided. Index -2 with AutoDecided false, any other negative value, or a
            // null index leaves the decision untouched.
            if (AnswerIndex != null) {
                if (AnswerIndex.Value >= 0) {
                    decision.ChooseIndex(AnswerIndex.Value);
                } else if (AnswerIndex.Value == -1 && Skipped) {
                    decision.Skip();
                } else if (AnswerIndex.Value == -2 && AutoDecided) {
                    decision.AutoDecide();
                }
            }
        }

        public override string ToString()
        {
            return String.Format("[RemoteDecisionAnswer: DecisionIdentifier=D{0}, AnswerIndex={1}, AutoDecided={2}, Skipped={3}, PlayerID={4}, IsUnilateral={5}]", DecisionIdentifier, AnswerIndex, AutoDecided, Skipped, PlayerID, IsUnilateral);
        }

        #region Keys

        /// <summary>
        /// The sender and the receiver share these short keys, so changing one stops hashtables
        /// written with the old key from being read.
        /// </summary>
        private const string DecisionIdentifierKey = "d";
        private const string AnswerIndexKey = "i";
        private const string AutoDecidedKey = "a";
        private const string SkippedKey = "s";
        private const string IsUnilateralKey = "u";
        private const string IsUnilateralForAnotherPlayerKey = "ua"; 

        #endregion Keys
    }
}
