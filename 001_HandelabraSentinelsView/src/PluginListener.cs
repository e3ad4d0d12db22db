/*
 * Keeps one persistent listener object that receives opened URLs. It acts on a URL at once, or
 * holds it during the splash screen until ActOnURLIfNecessary is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Handelabra.Sentinels.View
{
	public class PluginListener : MonoBehaviour
	{
		[System.NonSerialized]
		static private PluginListener s_instance;

		[System.NonSerialized]
		private bool m_bInitialized;
		
		public string LaunchURL { get; private set; }

		public static PluginListener Instance
		{
			// Creates the listener on first access; AddComponent runs Awake, which stores the new
			// component in s_instance.
			get { return s_instance ?? new GameObject("SentinelsPluginListener").AddComponent<PluginListener>(); }
		}

		public static bool Initialized
		{
			get { return Instance.m_bInitialized; }
		}
		
		private void Awake()
		{
			// A second listener destroys its own object, so only the first survives scene loads.
			if (s_instance != null)
			{
				Destroy(gameObject);
				return;
			}

			s_instance = this;
			DontDestroyOnLoad(gameObject);
		}

		private void Start()
		{	
			string url = null;
			if(url != null && System.Uri.IsWellFormedUriString(url, System.UriKind.Absolute))
			{
				Debug.Log("Found command line URL: " + url);
                LaunchURL = url;
			}

		}
		
		
		public void OnOpenURL(string url)
		{
			Debug.Log("PluginListener.OnOpenURL: " + url);
			// During any scene whose name starts with "SplashScreen", the URL is stored and
			// replaces any earlier one.
			if(SceneManager.GetActiveScene().name.StartsWith("SplashScreen"))
			{
				Debug.Log("Remembering the URL for later");
                LaunchURL = url;
			}
			else
			{
				Debug.Log("Acting on URL immediately");
				CustomURLHelper.ActOnURL(url);
			}
		}
		
		public static void ActOnURLIfNecessary()
		{
			if(Instance.LaunchURL != null)
			{
				Debug.Log("Delayed action on URL");
				
				string url = Instance.LaunchURL;
                // Cleared before acting so the same URL is not handled twice.
                Instance.LaunchURL = null;
				CustomURLHelper.ActOnURL(url);
			}
		}
		
		public void Log(string logStr)
		{
			Debug.Log("PluginListener.Log: " + logStr);
		}
	}
}
