/*
 * Carries a player's undo request over the network, adding the undo file key to the base request
 * fields under the "u" entry of a Photon hashtable; the hashtable constructor reads back what
 * ToHashtable writes.
 */
using ExitGames.Client.Photon;

namespace Handelabra.Sentinels.View
{
    public class RemoteUndo : BaseRemoteRequest
    {
        private const string UndoFileKey = "u";

        public RemoteUndo(string key, int playerID)
            : base(playerID)
        {
            UndoFile = key;
        }

        public RemoteUndo(Hashtable hash)
            : base(hash)
        {
            UndoFile = hash[UndoFileKey] as string;
        }

        public string UndoFile { get; private set; }

        public override Hashtable ToHashtable()
        {
            var hash = base.ToHashtable();
            hash[UndoFileKey] = UndoFile;
            return hash;
        }
    }
}
