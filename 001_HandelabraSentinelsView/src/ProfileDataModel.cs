/*
 * Builds lists of profile images and colors from a JSON text and lets a caller step forward or
 * back through either list from a known entry, wrapping at the ends. Both lookups search the lists
 * the constructor filled, matching images by identifier and colors by their hex string.
 */
namespace Handelabra.Sentinels.View
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Boomlagoon.JSON;
    
    public class ProfileDataModel
    {
        public ProfileDataModel(string jsonText)
        {
            // A parse error is only logged, and it leaves the lists null.
            try
            {
                var json = JSONObject.Parse(jsonText);
                var imagesJson = json.GetArray("images");
                _images = imagesJson.Select(i => new ProfileImage(i.Obj)).ToList();
                var colorsJson = json.GetArray("colors");
                _colors = colorsJson.Select(i => new ProfileColor(i.Obj)).ToList();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public IEnumerable<ProfileImage> Images
        {
            get { return _images; }
        }

        public IEnumerable<ProfileColor> Colors
        {
            get { return _colors; }
        }

        public ProfileImage GetRelativeImage(string identifier, int relativeIndex)
        {
            var start = Images.FirstOrDefault(i => i.Identifier == identifier);
			if (start != null)
			{
				int newIndex = (Images.IndexOf(start) + relativeIndex).Value;
				// Wrapping is a single jump, not modular arithmetic. With four images, index 3
				// plus 1 gives 0 and index 0 minus 1 gives 3, but index 1 minus 3 also lands on 3.
				if (newIndex < 0)
				{
					newIndex = Images.Count() - 1;
				}
				else if (newIndex >= Images.Count())
				{
					newIndex = 0;
				}
				return Images.ElementAt(newIndex);
			}

			// An unknown identifier falls back to the first image, and First throws if the list is
			// empty.
			Debug.LogWarning("Could not find image with identifier: " + identifier);
			return Images.First();
        }

        public ProfileColor GetRelativeColor(string hexColor, int relativeIndex) {
            var start = Colors.FirstOrDefault(c => c.ColorString == hexColor);
			if (start != null)
			{
				int newIndex = (Colors.IndexOf(start) + relativeIndex).Value;
				if (newIndex < 0)
				{
					newIndex = Colors.Count() - 1;
				}
				else if (newIndex >= Colors.Count())
				{
					newIndex = 0;
				}
				return Colors.ElementAt(newIndex);
			}

			return Colors.First();
		}

        [NonSerialized]
        private List<ProfileImage> _images;

		[NonSerialized]
        private List<ProfileColor> _colors;
    }
}
