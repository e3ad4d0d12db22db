// Stand-in for the Photon client library (ExitGames.Client.Photon): the property table sent to and
// from the game server, the peer, and the messages the server sends (responses and events).
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>Property table; a missing key reads as null; enumerates as DictionaryEntry.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object value; this.TryGetValue(key, out value); return value; }
            set { base[key] = value; }
        }

        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
            {
                yield return new DictionaryEntry(pair.Key, pair.Value);
            }
        }
    }

    public static class Extensions
    {
        /// <summary>Copies every entry of addHash into target, replacing values under the same key.</summary>
        public static void Merge(this IDictionary target, IDictionary addHash)
        {
            foreach (DictionaryEntry entry in addHash)
            {
                target[entry.Key] = entry.Value;
            }
        }
    }

    /// <summary>The connection to a server. The stand-in opens none, so no send thread runs.</summary>
    public class PhotonPeer
    {
        public void StopThread()
        {
        }
    }

    /// <summary>The server's answer to an operation; ReturnCode 0 is success.</summary>
    public class OperationResponse
    {
        public byte OperationCode { get; set; }
        public short ReturnCode { get; set; }
        public string DebugMessage { get; set; }
    }

    /// <summary>An event sent by the server or raised by another player.</summary>
    public class EventData
    {
        public byte Code { get; set; }
        public Dictionary<byte, object> Parameters { get; set; } = new Dictionary<byte, object>();
    }
}
