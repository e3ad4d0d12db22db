/*
 * Collects remote answers and votes for game decisions in a multiplayer room and applies the
 * agreed answers to local decisions. Network events feed RemoteDecisionAnswered, which either
 * records a per-player vote or queues a final answer. On the room master, votes are tallied by
 * GetDecisionAnswer under the room's voting style, and any result is broadcast as a final answer
 * that comes back to every client through the same event. Local code then asks
 * HasDecisionBeenRemotelyAnswered and calls ApplyRemoteAnswersToDecisions, which moves the answer
 * into the completed set so later copies are ignored and so it can be replayed to players who join
 * later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;
using Handelabra.Sentinels.Engine.Controller;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Event handlers are attached only in the constructor, so an instance built before
    /// MultiplayerManager is initialized or has a client never receives answers or join events.
    /// </summary>
    public class RemoteDecisionManager
    {
        /// <summary>
        /// Final answers received but not yet applied, in arrival order, with at most one entry per
        /// decision identifier (see EnqueueRemoteDecisionAnswer).
        /// </summary>
        [NonSerialized]
        private List<RemoteDecisionAnswer> _remoteDecisionAnswers = new List<RemoteDecisionAnswer>();

        /// <summary>
        /// Votes keyed first by decision identifier, then by player ID, so a player's newer vote on
        /// the same decision replaces the older one.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, Dictionary<int, RemoteDecisionAnswer>> _remoteDecisionVotes = 
            new Dictionary<string, Dictionary<int, RemoteDecisionAnswer>>();

        /// <summary>
        /// Identifiers of decisions already applied, so a repeated final answer for them is dropped
        /// instead of queued again.
        /// </summary>
        [NonSerialized]
        private HashSet<string> _completedRemoteDecisionIdentifiers = new HashSet<string>();

        /// <summary>
        /// Answers already applied, kept so the room master can resend them to a player who joins
        /// mid-game.
        /// </summary>
        [NonSerialized]
        private List<RemoteDecisionAnswer> _completedRemoteDecisionAnswers = new List<RemoteDecisionAnswer>();

        public RemoteDecisionManager()
        {
            SubscribeToEvents();
        }

        public IEnumerable<RemoteDecisionAnswer> RemoteDecisionAnswers
        {
            get { return _remoteDecisionAnswers; }
        }

        public IEnumerable<RemoteDecisionAnswer> CompletedRemoteDecisionAnswers
        {
            get { return _completedRemoteDecisionAnswers; }
        }

        private void SubscribeToEvents()
        {
            if (MultiplayerManager.Initialized)
            {
                var client = MultiplayerManager.Instance.Client;
                if (client != null)
                {
                    client.OnRemoteDecisionAnswered += RemoteDecisionAnswered;
                    client.OnPlayerJoined += HandleOnPlayerJoined;
                }
            }
        }

        /// <summary>
        /// Empties the queue, all votes and the completed history; event subscriptions stay in
        /// place.
        /// </summary>
        public void ClearState()
        {
            _remoteDecisionAnswers.Clear();
            _remoteDecisionVotes.Clear();
            _completedRemoteDecisionIdentifiers.Clear();
            _completedRemoteDecisionAnswers.Clear();
        }

        /// <summary>
        /// Applies at most one queued answer per call and returns the decision it was applied to,
        /// or null when not in a room, nothing is queued, decisions is empty, or no identifiers
        /// match. With one decision its own answer is looked up; with several, the queue is walked
        /// in arrival order and the first answer matching any decision wins.
        /// </summary>
        public IDecision ApplyRemoteAnswersToDecisions(IEnumerable<IDecision> decisions)
        {
            IDecision completedDecision = null;
            if (MultiplayerManager.IsInRoom && _remoteDecisionAnswers.Count > 0 && decisions.Count() > 0)
            {
                RemoteDecisionAnswer answerToApply = null;
                IDecision decisionToApply = null;

                if (decisions.Count() == 1)
                {
                    decisionToApply = decisions.First();
                    answerToApply = _remoteDecisionAnswers.FirstOrDefault(a => a.DecisionIdentifier == decisionToApply.DecisionIdentifier);
                }
                else
                {
                    foreach (var answer in _remoteDecisionAnswers)
                    {
                        decisionToApply = decisions.FirstOrDefault(d => d.DecisionIdentifier == answer.DecisionIdentifier);
                        if (decisionToApply != null)
                        {
                            answerToApply = answer;
                            break;
                        }
                    }
                }

                if (answerToApply != null && decisionToApply != null)
                {
                    // The identifier is marked completed and the answer moved out of the queue
                    // before Apply runs, so a duplicate final answer arriving meanwhile is ignored
                    // rather than queued a second time.
                    _completedRemoteDecisionIdentifiers.Add(decisionToApply.DecisionIdentifier);
                    _completedRemoteDecisionAnswers.Add(answerToApply);
                    _remoteDecisionAnswers.Remove(answerToApply);
                    answerToApply.Apply(decisionToApply);
                    completedDecision = decisionToApply;
                }
            }
            return completedDecision;
        }

        public IDecision ApplyRemoteAnswerToDecision(IDecision decision)
        {
            return ApplyRemoteAnswersToDecisions(new IDecision[] { decision });
        }

        /// <summary>
        /// Besides answering the question, this lets the room master settle a stalled vote. When
        /// the decision's hero is AFK, or when there is no hero decider and anyone is AFK, the
        /// tally is rerun because AFK players drop out of the count of required voters. Any final
        /// answer that produces is sent out and reaches the queue only through the event, so it may
        /// not be reflected in this call's result.
        /// </summary>
        public bool HasDecisionBeenRemotelyAnswered(IDecision decision)
        {
            bool hasAnswer = false;
            var deciders = decision.HeroTurnTakerController;
            if (MultiplayerManager.IsRoomMaster)
            {
                if (_remoteDecisionVotes.ContainsKey(decision.DecisionIdentifier))
                {
                    if ((deciders == null && MultiplayerManager.GetAfkPlayers().Count() > 0) || MultiplayerManager.IsAfk(deciders))
                    {
                        var votes = _remoteDecisionVotes[decision.DecisionIdentifier];
                        var players = MultiplayerManager.GetPlayersControllingAnyHeroes();

                        CheckVotesForFinalAnswer(votes, players);
                    }
                }
            }

            if (MultiplayerManager.IsInRoom && _remoteDecisionAnswers.Count > 0)
            {
                hasAnswer = _remoteDecisionAnswers.Any(a => a.DecisionIdentifier == decision.DecisionIdentifier);
            }
            return hasAnswer;
        }

        /// <summary>
        /// Votes are recorded only from players who control heroes. Final answers go to the queue.
        /// A unilateral answer that is neither a vote nor final is rebroadcast as final by the room
        /// master; anything else is only logged.
        /// </summary>
        private void RemoteDecisionAnswered(RemoteDecisionAnswer answer, bool isVote, bool isFinalAnswer)
        {
            if (isVote)
            {
                Debug.Log("Received vote decision answer: " + answer);

                var players = MultiplayerManager.GetPlayersControllingAnyHeroes();
                if (players.Any(p => p.ID == answer.PlayerID))
                {
                    Dictionary<int, RemoteDecisionAnswer> votes;
                    if (!_remoteDecisionVotes.ContainsKey(answer.DecisionIdentifier))
                    {
                        votes = new Dictionary<int, RemoteDecisionAnswer>();
                        _remoteDecisionVotes[answer.DecisionIdentifier] = votes;
                    }
                    else
                    {
                        votes = _remoteDecisionVotes[answer.DecisionIdentifier];
                    }
                    votes[answer.PlayerID] = answer;
                    if (MultiplayerManager.IsRoomMaster)
                    {
                        // The room master tallies unless the vote is marked unilateral for another
                        // player and its sender is not AFK.
                        if (!answer.IsUnilateralForAnotherPlayer || MultiplayerManager.IsAfk(answer.PlayerID))
                        {
                            CheckVotesForFinalAnswer(votes, players);
                        }
                    }
                }
            }
            else if (isFinalAnswer)
            {
                Debug.Log("Received final remote decision answer: " + answer);
                EnqueueRemoteDecisionAnswer(answer);
            }
            else if (MultiplayerManager.IsRoomMaster && answer.IsUnilateral)
            {
                Debug.Log("Received a unilateral answer to send out: " + answer);
                MultiplayerManager.SendFinalDecisionAnswer(answer);
            }
            else
            {
                Debug.LogWarning("Received decision answer we don't know how to handle: " + answer);
            }
        }

        /// <summary>
        /// Only non-AFK hero-controlling players count toward the required number of votes.
        /// </summary>
        private void CheckVotesForFinalAnswer(Dictionary<int, RemoteDecisionAnswer> votes, IEnumerable<Player> players)
        {
            Debug.Log("CheckVotesForFinalAnswer");
            var decisionAnswer = GetDecisionAnswer(votes, players.Where(p => MultiplayerManager.IsAfk(p) == false).Count());
            if (decisionAnswer != null)
            {
                Debug.Log("Decision has been reached: " + decisionAnswer);
                MultiplayerManager.SendFinalDecisionAnswer(decisionAnswer);
                return;
            }
        }

        /// <summary>
        /// Returns the winning vote, or null when no result is reached yet. Unanimous needs one
        /// vote from every counted non-AFK player and all votes sharing the same index, skip and
        /// auto-decide flags. Majority and Plurality need n / 2 + 1 matching votes, e.g. 3 for 4 or
        /// 5 players.
        /// </summary>
        public RemoteDecisionAnswer GetDecisionAnswer(Dictionary<int, RemoteDecisionAnswer> votes, int numberOfPlayersThatAreVoting)
        {
            var votingStyle = MultiplayerManager.RoomVotingStyle;
            Debug.Log("Voting Style is: " + votingStyle);
            if (votingStyle == GameConstants.VotingStyle.Unanimous)
            {
                Debug.Log("Unanimous voting style, currently with " + votes.Count() + " total votes of " + numberOfPlayersThatAreVoting + " players.");
                if (votes.Keys.Count(id => !MultiplayerManager.IsAfk(id)) == numberOfPlayersThatAreVoting)
                {
                    var voteOptions = votes.Values.Select(v => new { v.AnswerIndex, v.Skipped, v.AutoDecided }).Distinct();
                    if (voteOptions.Count() == 1)
                    {
                        return votes.Values.First();
                    }
                }
            }
            else if (votingStyle == GameConstants.VotingStyle.Majority || votingStyle == GameConstants.VotingStyle.Plurality)
            {
                var votesRequiredForMajority = (numberOfPlayersThatAreVoting / 2) + 1;
                if (votingStyle == GameConstants.VotingStyle.Majority)
                {
                    Debug.Log("There are currently " + votes.Count() + " total votes with " + votesRequiredForMajority + " same votes required between " + numberOfPlayersThatAreVoting + " players.");
                }
                else
                {
                    Debug.Log("There are currently " + votes.Count() + " total votes with " + votesRequiredForMajority + " same votes required for a majority or " + numberOfPlayersThatAreVoting + " votes required for a plurality between " + numberOfPlayersThatAreVoting + " players.");
                }
                var voteValues = votes.Values;
                var autoDecideVotes = voteValues.Where(v => v.AutoDecided);
                var skippedVotes = voteValues.Where(v => v.Skipped);
                var indexVotes = voteValues.Where(v => v.AnswerIndex.HasValue);
                
                // Auto-decide votes are checked first, then skips, then each answer index, and the
                // first kind reaching the threshold is returned.
                if (votes.Count() >= votesRequiredForMajority)
                {
                    if (autoDecideVotes.Count() >= votesRequiredForMajority)
                    {
                        return autoDecideVotes.FirstOrDefault();
                    }
                    else if (skippedVotes.Count() >= votesRequiredForMajority)
                    {
                        return skippedVotes.FirstOrDefault();
                    }
                    else
                    {
                        foreach (var vote in indexVotes)
                        {
                            if (indexVotes.Where(v => v.AnswerIndex.Value == vote.AnswerIndex.Value).Count() >= votesRequiredForMajority)
                            {
                                return vote;
                            }
                        }
                    }
                }

                // Plurality falls back to the largest group once as many votes as counted players
                // are in. Example with five voters: index 2 twice, index 1, one skip, one
                // auto-decide gives no majority; auto and skip count 1 each and the top index
                // count is 2, so the first index-2 vote wins. Any tie for the top, including two
                // indices with equal counts, yields null.
                if (votingStyle == GameConstants.VotingStyle.Plurality && votes.Count() == numberOfPlayersThatAreVoting)
                {
                    var autoDecidesCount = autoDecideVotes.Count();
                    var skippedsCount = skippedVotes.Count();
                    
                    // Each distinct answer index is stored once, keyed by the first vote carrying
                    // it, with its vote count as value.
                    var votesByValue = new Dictionary<RemoteDecisionAnswer, int>();
                    foreach (var remote in indexVotes)
                    {
                        var answerFound = votesByValue.Keys.Any(d => d.AnswerIndex.Value == remote.AnswerIndex.Value);
                        if (answerFound == false)
                        {
                            votesByValue.Add(remote, indexVotes.Where(d => d.AnswerIndex.Value == remote.AnswerIndex.Value).Count());
                        }
                    }

                    var highestIndexedVote = votesByValue.Count > 0 ? votesByValue.Values.Max() : 0;

                    Debug.Log("AutoDecide Votes: " + autoDecidesCount + " Skipped Votes: " + skippedsCount + " Unique Index votes: " + highestIndexedVote);

                    if (autoDecidesCount > skippedsCount && autoDecidesCount > highestIndexedVote)
                    {
                        return autoDecideVotes.FirstOrDefault();
                    }
                    else if (skippedsCount > autoDecidesCount && skippedsCount > highestIndexedVote)
                    {
                        return skippedVotes.FirstOrDefault();
                    }
                    else if (highestIndexedVote > autoDecidesCount && highestIndexedVote > skippedsCount)
                    {
                        var remoteVote = votesByValue.Where(v => v.Value == highestIndexedVote);
                        if (remoteVote.Count() == 1)
                        {
                            return remoteVote.FirstOrDefault().Key;
                        }
                    }
                }
            }
            Debug.Log("No decision reached yet. Returning null decision answer.");
            return null;
        }

        /// <summary>
        /// A queued answer for the same decision is updated in place rather than duplicated; an
        /// answer for a completed decision is discarded.
        /// </summary>
        private void EnqueueRemoteDecisionAnswer(RemoteDecisionAnswer answer)
        {
            var existingAnswer = _remoteDecisionAnswers.Where(a => a.DecisionIdentifier == answer.DecisionIdentifier).FirstOrDefault();
            if (existingAnswer == null)
            {
                if (!_completedRemoteDecisionIdentifiers.Contains(answer.DecisionIdentifier))
                {
                    Debug.Log("Enqueueing answer: " + answer);
                    _remoteDecisionAnswers.Add(answer);
                }
                else
                {
                    Debug.LogWarning("Ignoring answer that has already been acted upon: " + answer);
                }
            }
            else
            {
                Debug.Log("Updating existing answer in the queue: " + existingAnswer + " to " + answer);
                existingAnswer.Update(answer);
            }
        }

        /// <summary>
        /// Lists room players whose current vote picks this UI answer's index; votes without an
        /// index never match, and players no longer in the room are left out.
        /// </summary>
        public IEnumerable<Player> GetPlayersVotingForAnswer(UIDecisionAnswer answer)
        {
            var playersVotingForAnswer = new List<Player>();
            var decisionIdentifier = answer.DecisionPresentation.Decision.DecisionIdentifier;
            if (_remoteDecisionVotes.ContainsKey(decisionIdentifier))
            {
                var votes = _remoteDecisionVotes[decisionIdentifier];
                var votingPlayerIds = votes.Values.Where(v => v.AnswerIndex == answer.AnswerIndex && v.AnswerIndex != null).Select(v => v.PlayerID).Distinct();
                foreach (var playerId in votingPlayerIds)
                {
                    if (MultiplayerManager.PlayersInCurrentRoom.ContainsKey(playerId))
                    {
                        playersVotingForAnswer.Add(MultiplayerManager.PlayersInCurrentRoom[playerId]);
                    }
                }
            }
            return playersVotingForAnswer;
        }

        /// <summary>
        /// Drops the given player's vote from every decision, for example so it no longer counts
        /// toward a tally.
        /// </summary>
        public void RemoveVotes(int playerID)
        {
            foreach (var decisionIdentifier in _remoteDecisionVotes.Select(v => v.Key))
            {
                if (_remoteDecisionVotes[decisionIdentifier].ContainsKey(playerID))
                {
                    _remoteDecisionVotes[decisionIdentifier].Remove(playerID);
                }
            }
        }

        /// <summary>
        /// Only the room master replays history, and never to itself.
        /// </summary>
        private void HandleOnPlayerJoined(int playerID)
        {
            if (MultiplayerManager.IsRoomMaster && playerID != MultiplayerManager.LocalPlayerID)
            {
                Debug.Log("Sending completed final decision answers to the joining player: " + playerID);
                foreach (var answer in _completedRemoteDecisionAnswers)
                {
                    MultiplayerManager.SendFinalDecisionAnswer(answer, playerID); // send only to the player that just joined
                }
            }
        }

        /// <summary>
        /// Synced answers go through the normal queueing rules, so duplicates update queued entries
        /// and completed decisions are skipped.
        /// </summary>
        public void AddSyncedDecisionAnswers(IEnumerable<RemoteDecisionAnswer> answers)
        {
            foreach (var answer in answers)
                EnqueueRemoteDecisionAnswer(answer);
        }
    }
}
