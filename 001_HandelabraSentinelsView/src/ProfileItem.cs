/*
 * Parses one profile entry from JSON and decides whether the current player may use it. An entry
 * can name a required expansion, a promo variant and a set of service IDs, and IsAllowed requires
 * every one of these that is present. Colors add a hex string and its converted Color, while
 * images add nothing to the base.
 */
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.View
{
    using Boomlagoon.JSON;
    using UnityEngine;

    public class ProfileItem
	{
		public ProfileItem(JSONObject jsonObject)
        {
            Identifier = jsonObject.GetString("id");
            if (jsonObject.ContainsKey("variant")) {
                RequiredVariantIdentifier = jsonObject.GetString("variant");
            }
            if (jsonObject.ContainsKey("expansion")) {
                RequiredExpansionIdentifier = jsonObject.GetString("expansion");
            }
            var requiredIDsKey = default(string);
			requiredIDsKey = "googlePlayIDs";
            // The ID set is created only when the key exists, and it compares case-insensitively.
            // A null RequiredIDs therefore means there is no ID restriction.
            if (requiredIDsKey != null && jsonObject.ContainsKey(requiredIDsKey)) {
                var requiredIDsJson = jsonObject.GetArray(requiredIDsKey);
                var ids = requiredIDsJson.Select(i => i.Str);
                RequiredIDs = new HashSet<string>(ids, System.StringComparer.OrdinalIgnoreCase);
            }
        }

        public string Identifier { get; private set; }
        public string RequiredVariantIdentifier { get; private set; }
        public string RequiredExpansionIdentifier { get; private set; }
        public HashSet<string> RequiredIDs { get; private set; }

        /// <summary>
        /// Starts from true and ANDs in each requirement that is present, so an entry with no
        /// requirements is allowed.
        /// </summary>
        public bool IsAllowed {
            get {
                bool allowed = true;

                if (!string.IsNullOrEmpty(RequiredExpansionIdentifier)) {
                    allowed &= DLCHelper.IsExpansionPurchased(RequiredExpansionIdentifier);
                }
                if (!string.IsNullOrEmpty(RequiredVariantIdentifier)) {
                    allowed &= PromoHelper.IsPromoUnlocked(RequiredVariantIdentifier, false);
                }
                // When an ID list exists, this check always fails for a player without a name or
                // for an empty list.
                if (RequiredIDs != null) {
                    bool idAllowed = false;
                    if (MultiplayerManager.HasPlayerName) {
                        var playerServiceID = MultiplayerManager.GetPlayerServiceID(MultiplayerManager.PlayerName);
                        idAllowed = RequiredIDs.Contains(playerServiceID);
                    }
                    allowed &= idAllowed;
                }

                return allowed;
			}
		}
	}

	public class ProfileImage : ProfileItem
	{
		public ProfileImage(JSONObject jsonObject) : base(jsonObject)
		{
		}
	}

	public class ProfileColor : ProfileItem
	{
		public ProfileColor(JSONObject jsonObject) : base(jsonObject)
		{
			// ColorString keeps the raw text so that GetRelativeColor can match entries by it.
			ColorString = jsonObject.GetString("color");
			Color = HexColor.HexToRGB(ColorString);
		}

		public string ColorString { get; private set; }
		public Color Color { get; private set; }
	}
}
