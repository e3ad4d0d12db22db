/*
 * Steam service panel that overrides nothing, using MultiplayerServicePanel's behavior unchanged.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
  public class SteamServicePanel : MultiplayerServicePanel
    {
    }
}
