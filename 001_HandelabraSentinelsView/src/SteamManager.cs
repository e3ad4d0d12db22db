/*
 * Adapts Steam users to Unity's IUserProfile and reports whether Steam is initialized.
 * SteamSocialUser holds only a CSteamID and asks SteamFriends for name, relationship and persona
 * state on every read, then maps the state to UserState. SteamManager reads its flag through a
 * static Instance that adds the component to a new GameObject when none is stored.
 */
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;
using Steamworks;
using UnityEngine.SocialPlatforms;

public class SteamSocialUser : IUserProfile
{
	protected SteamSocialUser() { }

	public SteamSocialUser(CSteamID user)
	{
		player = user;
	}

	private CSteamID player;

	public virtual string userName
	{
		get
		{
			return SteamFriends.GetFriendPersonaName(player);
		}
	}

	public virtual string id
	{
		get
		{
			// The id is the account-ID part of the Steam ID as a decimal string.
			AccountID_t accID = player.GetAccountID();
			return accID.m_AccountID.ToString();
		}
	}

	public virtual bool isFriend
	{
		get
		{
			return SteamFriends.GetFriendRelationship(player) == EFriendRelationship.k_EFriendRelationshipFriend;
		}
	}

	public virtual UserState state
	{
		get
		{
			EPersonaState steamState = SteamFriends.GetFriendPersonaState(player);
			return PersonaStateToUserState(steamState);
		}
	}

	public virtual Texture2D image
	{
		get { return null; }
	}

	/// <summary>
	/// Away and snooze map to OnlineAndAway, looking-to-trade and looking-to-play to Online, and
	/// any state not listed falls back to Offline.
	/// </summary>
	protected UserState PersonaStateToUserState(EPersonaState steamState)
	{
		switch (steamState)
		{
			case EPersonaState.k_EPersonaStateAway:
			case EPersonaState.k_EPersonaStateSnooze:
				return UserState.OnlineAndAway;
			case EPersonaState.k_EPersonaStateBusy:
				return UserState.OnlineAndBusy;
			case EPersonaState.k_EPersonaStateLookingToTrade:
			case EPersonaState.k_EPersonaStateLookingToPlay:
				return UserState.Online;
			case EPersonaState.k_EPersonaStateOffline:
				return UserState.Offline;
			case EPersonaState.k_EPersonaStateOnline:
				return UserState.Online;
			default:
				return UserState.Offline;
		}
	}

	public override string ToString()
	{
		return string.Format("[SteamSocialUser: userName={0}, id={1}, isFriend={2}, state={3}]", userName, id, isFriend, state);
	}
}

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
	private static SteamManager s_instance;
	private static bool s_EverInitialized = false;
	private bool m_bInitialized = false;

	private static SteamManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				return new GameObject("SteamManager").AddComponent<SteamManager>();
			}
			else
			{
				return s_instance;
			}
		}
	}

	/// <summary>
	/// A newly created component's flag starts false, so Initialized reads false for it.
	/// </summary>
	public static bool Initialized
	{
		get
		{
			return Instance.m_bInitialized;
		}
	}
}
