/*
 * Edits the local player's multiplayer profile image and colour. Start builds a ProfileDataModel
 * from the ProfileData text asset, shows the saved preferences or the first entry of each list,
 * and binds the preview PlayerMarker to the local player. Next, previous and randomize choose only
 * allowed entries and push each change to both the editor preview and the marker. The current
 * choice is held only in ImageTexture's texture name and ColorSprite's colour, which Save writes
 * back to preferences before hiding the editor.
 */
using UnityEngine;
using System.Linq;
using System;

namespace Handelabra.Sentinels.View
{
	public class UIPlayerMarkerEditor : MonoBehaviour {
	
		public UIInput PlayerNameTextBox;
		public UITexture ImageTexture;
		public UISprite ColorSprite;
		public UIPlayerMarker PlayerMarker;
		public TextAsset ProfileData;
		public UIInput PlayerIDTextBox;
		[NonSerialized]
		private ProfileDataModel _profileDataModel;
		
		public ProfileDataModel ProfileDataModel
		{
			get { return _profileDataModel; }
		}
	
		// Use this for initialization
		void  Start ()
		{
			// Must run before any other method, since they all rely on _profileDataModel.
			_profileDataModel = new ProfileDataModel(ProfileData.text);

			// Set the image texture to the value of the profile image key
			string profileImage = PlayerPrefsX.GetString(GameConstants.MultiplayerProfileImageKey);

			if (string.IsNullOrEmpty(profileImage))
			{
				// Falls back to the first image in the data; First throws if the list is empty.
				profileImage = _profileDataModel.Images.First().Identifier;
			}

			ResourceHelper.LoadMultiplayerAvatarTexture(ImageTexture, profileImage);

			// Set the background color of the player marker to the value of the color key
			string profileColour = PlayerPrefsX.GetString(GameConstants.MultiplayerProfileColorKey);

			if (string.IsNullOrEmpty(profileColour))
			{
				profileColour = _profileDataModel.Colors.First().ColorString;
			}

			ColorSprite.color = HexColor.HexToRGB(profileColour);

			PlayerMarker.ConfigureWithPlayer(MultiplayerManager.Instance.Client.LocalPlayer);
		}
	
		private void UpdateImage(ProfileImage image)
		{
			ResourceHelper.LoadMultiplayerAvatarTexture(ImageTexture, image.Identifier);
			PlayerMarker.LoadAvatarIdentifier(image.Identifier);
		}

		private void UpdateColor(ProfileColor color)
		{
			ColorSprite.color = color.Color;
			PlayerMarker.SetColor(color.ColorString);
		}

		private void ChangeImage(int relativeIndex)
		{
			ProfileImage image = null;
			// The current image is identified by the loaded texture's name, so it must match a
			// profile image identifier for the lookup to work.
			string identifier = ImageTexture.mainTexture.name;

			// Steps by relativeIndex from each candidate in turn, skipping disallowed entries; at
			// least one allowed entry must exist for the loop to stop.
			do
			{
				image = _profileDataModel.GetRelativeImage(identifier, relativeIndex);
				identifier = image.Identifier;
			}
			while (!image.IsAllowed);

			UpdateImage(image);
		}

		public void NextImage()
		{
			ChangeImage(1);
		}

		public void PreviousImage()
		{
			ChangeImage(-1);
		}

		private void ChangeColor(int relativeIndex)
		{
			ProfileColor color = null;
			// The current colour is identified by converting the sprite colour back to hex, so
			// that string must match a ColorString in the model.
			string identifier = HexColor.RGBToHex(ColorSprite.color);

			do
			{
				color = _profileDataModel.GetRelativeColor(identifier, relativeIndex);
				identifier = color.ColorString;
			}
			while (!color.IsAllowed);

			UpdateColor(color);
		}

		public void NextColor()
		{
			ChangeColor(1);
		}

		public void PreviousColor()
		{
			ChangeColor(-1);
		}

		public void Save()
		{
			// Set the profile image key and color to the key values
			PlayerPrefsX.SetString(GameConstants.MultiplayerProfileImageKey, ImageTexture.mainTexture.name);
			PlayerPrefsX.SetString(GameConstants.MultiplayerProfileColorKey, HexColor.RGBToHex(ColorSprite.color));
			// Flushes both keys to storage before the editor is hidden.
			PlayerPrefsX.Save();

			this.gameObject.SetActive(false);
		}

		public void Randomize()
		{
			System.Random rand = new System.Random();
			// Picks only among allowed entries; First throws if none are allowed.
			ProfileImage image = _profileDataModel.Images.Where(i => i.IsAllowed).TakeRandom(1, rand).First();
			UpdateImage(image);

			ProfileColor color = _profileDataModel.Colors.Where(c => c.IsAllowed).TakeRandom(1, rand).First();
			UpdateColor(color);
		}
		
		public void CopyPlayerID()
		{
			// Copies the service ID of the logged-in player's name to the clipboard.
			var loggedInPlayerID = MultiplayerManager.GetPlayerServiceID(MultiplayerManager.PlayerName);

			UniPasteBoard.SetClipBoardString(loggedInPlayerID);
		}
	}
}
