using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Parse;

namespace Handelabra.Sentinels.View
{
	public static class NewsHelper
	{
		public static int RefreshInterval = 60;
		private static DateTime? lastUpdated = null;
		public static DateTime? LastUpdated
		{
			get { return lastUpdated; }
			private set { lastUpdated = value; }
		}

		private static string UpdatedKey = "CachedNewsUpdated";
		private static IEnumerable<NewsItem> CachedNewsItems = null;

		private static NewsItem displayNewsItem;
		public static NewsItem DisplayNewsItem
		{
			get { return displayNewsItem; }
			private set { displayNewsItem = value; }
		}

		public static bool ShouldUpdate
		{
			get
			{
				if (PlayerPrefsX.HasKey(UpdatedKey) && CachedNewsItems != null)
				{
					string lastModifiedStr = PlayerPrefsX.GetString(UpdatedKey);
					long lastModifiedNum = Convert.ToInt64(lastModifiedStr);
					DateTime lastModified = DateTime.FromBinary(lastModifiedNum);
					Debug.Log("last updated was " + lastModified);
					if (lastModified.AddSeconds(RefreshInterval) > DateTime.Now)
					{
						Debug.Log("too soon to update");
						return false;
					}
				}
				return true;
			}
		}

		public static void UpdateNewsItems()
		{
			LastUpdated = null;

			try
			{
				ParseQuery<NewsItem> query = new ParseQuery<NewsItem>("NewsItem")
					.WhereGreaterThan("weight", 0);
				int build = CurrentBundleVersion.versionCode;
				string platform = GameConstants.Platform;
				string store = GameConstants.Store;
				IEnumerable<string> expansions = DLCHelper.AllPlayableExpansionIdentifiers;
				Task<IEnumerable<NewsItem>> task = query.FindAsync().OnMainThread();
				task.ContinueWith(t =>
				{
					IEnumerable<NewsItem> items = t.Result;
					CachedNewsItems = items.Where(n =>
						(!n.ContainsKey("minBuild") || build >= n.MinBuild) &&
						(!n.ContainsKey("maxBuild") || build <= n.MaxBuild) &&
						(!n.ContainsKey("platforms") || n.Platforms.Contains(platform)) &&
						(!n.ContainsKey("stores") || n.Stores.Contains(store)) &&
						(!n.ContainsKey("ownedExpansions") || n.OwnedExpansions.All(e => expansions.Contains(e))) &&
						(!n.ContainsKey("missingExpansions") || !n.MissingExpansions.Any(e => expansions.Contains(e))) &&
						(!n.ContainsKey("startDate") || n.StartDate <= DateTime.UtcNow) &&
						(!n.ContainsKey("endDate") || n.EndDate >= DateTime.UtcNow));
					int totalWeight = CachedNewsItems.Sum(n => n.Weight);
					int randVal = UnityEngine.Random.Range(1, totalWeight + 1);
					foreach (var newsItem in CachedNewsItems)
					{
						if (randVal <= newsItem.Weight)
						{
							DisplayNewsItem = newsItem;
							break;
						}
						randVal -= newsItem.Weight;
					}
					if (DisplayNewsItem == null) {
						Debug.LogWarning("Somehow didn't select a news item!");
						DisplayNewsItem = CachedNewsItems.LastOrDefault();
					}
					LastUpdated = DateTime.Now;
				});
			}
			catch (Exception e)
			{
				Debug.LogError("PARSE: Exception querying for news items, Parse is probably not initialized.");
				Debug.LogException(e);
			}
		}

		public static void StoreUpdatedTime()
		{
			string lastModifiedStr = Convert.ToString(DateTime.Now.ToBinary());
			PlayerPrefsX.SetString(UpdatedKey, lastModifiedStr);
			PlayerPrefsX.Save();
		}

		public static void DisplayNextItem()
		{
			if (DisplayNewsItem != null && CachedNewsItems != null)
			{
				int? indexOfCurrentItem = CachedNewsItems.Select(n => n.ObjectId).IndexOf(DisplayNewsItem.ObjectId);
				if (indexOfCurrentItem.HasValue)
				{
					indexOfCurrentItem++;
					if (indexOfCurrentItem == CachedNewsItems.Count() && indexOfCurrentItem.HasValue)
					{
						indexOfCurrentItem = 0;
					}
					DisplayNewsItem = CachedNewsItems.ElementAt(indexOfCurrentItem.Value);
				}
			}
		}

		private static string ImageCachePrefix = "news-";
		public static string CachedNewsImagePath
		{
			get
			{
				string url = DisplayNewsItem.ImageURL;
				if (url != null)
				{
					return Application.temporaryCachePath + "/" + ImageCachePrefix + url.GetHashCode();
				}
				return null;
			}
		}

		public static void SaveImage(string path, byte[] bytes)
		{
			if (path != null)
			{
				try
				{
					File.WriteAllBytes(path, bytes);
				}
				catch (Exception e)
				{
					Debug.LogError("Error saving news image");
					Debug.LogException(e);
				}
			}
		}

		public static Texture2D CachedNewsImageTexture
		{
			get
			{
				string path = CachedNewsImagePath;
				if (path != null && File.Exists(path))
				{
					try
					{
						byte[] fileData = File.ReadAllBytes(path);
						Texture2D texture = new Texture2D(4, 4);
						texture.LoadImage(fileData);
						return texture;
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
				return null;
			}
		}

		private static string CodeKey = "NewsCodeKey";
		private static string CodeTemplate = "{CODE}";
		private static string SourceTemplate = "{SOURCE}";
		public static string ReplaceURLTemplates(string url)
		{
			if (url.Contains(SourceTemplate))
			{
				string source = "Unknown";
				#if UNITY_ANDROID
				source = "Unknown+Android";
				#elif UNITY_IPHONE
				source = "Unknown+iPhone";
				#endif
				#if NEW_IOS_BUILD_PROCESS
				source = "Unknown+iPhone";
				#endif
				if (AppInfo.IsInstalledViaStore)
				{
					#if UNITY_ANDROID
					source = "Google+Play+Store";
					#elif UNITY_IPHONE
					source = "App+Store";
					#endif
					#if NEW_IOS_BUILD_PROCESS
					source = "App+Store";
					#endif
				}
				url = url.Replace(SourceTemplate, source);
			}
			if (url.Contains(CodeTemplate))
			{
				url = url.Replace(CodeTemplate, PersistentCode);
			}
			return url;
		}

		public static string PersistentCode
		{
			get
			{
				string storedCode = PlayerPrefsX.GetString(CodeKey, null);
				if (string.IsNullOrEmpty(storedCode))
				{
					storedCode = GenerateCode();
					Debug.Log("Generated code " + storedCode);
					PlayerPrefsX.SetString(CodeKey, storedCode);
				}
				return storedCode;
			}
		}

		private static string GenerateCode()
		{
			const int toAdd1 = 252;
			const int toAdd2 = 4;
			const int toAdd3 = 247;
			Debug.Log("now: " + (int)DateTime.Now.ToFileTimeUtc() + " tick: " + Environment.TickCount);
			UnityEngine.Random.InitState((int)DateTime.Now.ToFileTimeUtc() + Environment.TickCount);
			int n1 = UnityEngine.Random.Range(0, 256);
			int n2 = UnityEngine.Random.Range(0, 256);
			int n3 = UnityEngine.Random.Range(0, 256);
			int n4 = UnityEngine.Random.Range(0, 256);
			int n5 = ((n1 + n4) % 256) ^ toAdd1;
			int n6 = ((n3 + n4) % 256) ^ toAdd2;
			int n7 = (n2 * n3 % 256) ^ toAdd3;
			string code = string.Format("{0:x2}{1:x2}{2:x2}{3:x2}{4:x2}{5:x2}{6:x2}", n1, n5, n2, n6, n3, n7, n4).ToUpper();
			return code;
		}
	}
}
