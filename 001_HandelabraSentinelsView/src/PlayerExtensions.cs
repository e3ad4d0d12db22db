/*
 * Read-only helpers over a Photon player's custom properties. Every lookup goes through the typed
 * GetCustomProperty, and the other methods turn the stored string into a color or a list.
 */
namespace Handelabra.Sentinels.View
{
    using System.Collections.Generic;
    using ExitGames.Client.Photon.LoadBalancing;
    using UnityEngine;

    public static class PlayerExtensions
    {
        public static string GetHexColor(this Player player) {
            return player.GetCustomProperty<string>("c");
		}

        public static Color? GetColor(this Player player) {
            var hexColor = player.GetHexColor();
            if (!string.IsNullOrEmpty(hexColor)) {
                return HexColor.HexToRGB(hexColor);
            }
			return null;
		}

        public static string GetImageIdentifier(this Player player) {
            return player.GetCustomProperty<string>("i");
        }

        /// <summary>
        /// Returns default(T) when the key is absent or its value is not a T, so a stored int read
        /// as a string gives null instead of throwing.
        /// </summary>
        public static T GetCustomProperty<T>(this Player player, string key)
        {
            T property = default(T);
            var props = player.CustomProperties;
            if (props.ContainsKey(key))
            {
                object value = props[key];
                if (value is T)
                {
                    property = (T)value;
                }
            }
            return property;
        }

        public static IEnumerable<string> GetCommaSeparatedProperty(this Player player, string key) {
            var result = player.GetCustomProperty<string>(key);
			
			// A missing or empty property gives an empty array. Split keeps empty pieces, so
			// "a,,b" gives three entries with an empty one in the middle.
			if (!string.IsNullOrEmpty(result))
			{
				return result.Split(new[] {','});
			}

            return new string[0];
        }
    }
}
