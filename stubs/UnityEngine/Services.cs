// Stand-in for UnityEngine (Unity's engine runtime): Resources and asset bundles (no assets here), scenes, WWW, Android Java
// bridge, Social (Game Center style; no user signed in) and Unity Analytics (no service set up).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Loads done at once: every operation is already finished.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get { return 1f; } }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>The program ships no Resources folder: nothing is found.</summary>
    public static class Resources
    {
        public static Object Load(string path) { return null; }

        public static T Load<T>(string path) where T : Object { return null; }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { asset = Load<T>(path) }; }

        /// <summary>Nothing was loaded from Resources, so there is nothing to unload.</summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    /// <summary>No bundle can be read here: LoadFromFile finds none.</summary>
    public class AssetBundle : Object
    {
        private AssetBundle() { }

        public static AssetBundle LoadFromFile(string path) { return null; }

        public bool Contains(string name) { return false; }

        public T LoadAsset<T>(string name) where T : Object { return null; }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest { asset = this.LoadAsset<T>(name) }; }

        public void Unload(bool unloadAllLoadedObjects) { Destroy(this); }
    }

    /// <summary>Connects to nothing: done at once with an error and no data.</summary>
    public class WWW
    {
        public WWW(string url) { this.url = url; }

        public string url { get; }

        public bool isDone { get { return true; } }

        public string error { get { return "Cannot connect to destination host"; } }

        public byte[] bytes { get { return new byte[0]; } }

        public int bytesDownloaded { get { return 0; } }

        public Texture2D textureNonReadable { get { return null; } }
    }

    /// <summary>There is no Java VM here: making a Java object fails, as it does in Unity off Android.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw NoJava(); }

        protected AndroidJavaObject() { throw NoJava(); }

        public void Call(string methodName, params object[] args) { throw NoJava(); }

        public T Call<T>(string methodName, params object[] args) { throw NoJava(); }

        public T CallStatic<T>(string methodName, params object[] args) { throw NoJava(); }

        public T Get<T>(string fieldName) { throw NoJava(); }

        public T GetStatic<T>(string fieldName) { throw NoJava(); }

        public void Dispose() { }

        private static Exception NoJava() { return new PlatformNotSupportedException("AndroidJavaObject needs Android's Java VM."); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }

    /// <summary>The program's social service; here the local one, where no user is signed in.</summary>
    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; } = new SocialPlatforms.Local();

        public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }

        public static void LoadAchievementDescriptions(Action<SocialPlatforms.IAchievementDescription[]> callback) { Active.LoadAchievementDescriptions(callback); }

        public static void LoadAchievements(Action<SocialPlatforms.IAchievement[]> callback) { Active.LoadAchievements(callback); }

        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum UserState
    {
        Online,
        OnlineAndAway,
        OnlineAndBusy,
        Offline
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; set; }
        bool completed { get; }
        void ReportProgress(Action<bool> callback);
    }

    public interface IAchievementDescription
    {
        string id { get; }
        bool hidden { get; }
        int points { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void ShowAchievementsUI();
    }

    /// <summary>A platform with no service behind it: sign-in fails, nothing is stored or shown.</summary>
    public class Local : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser { get { return this; } }

        public bool authenticated { get { return false; } }

        public string userName { get { return ""; } }

        public string id { get { return ""; } }

        public bool isFriend { get { return false; } }

        public UserState state { get { return UserState.Offline; } }

        public Texture2D image { get { return null; } }

        public void Authenticate(Action<bool, string> callback) { callback(false, "No user is signed in."); }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { callback(new IAchievementDescription[0]); }

        public void LoadAchievements(Action<IAchievement[]> callback) { callback(new IAchievement[0]); }

        public void ShowAchievementsUI() { }

        public override string ToString() { return "Local"; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Scenes are assets the program doesn't ship: loading one only names it and, for a single load, destroys the
    /// root objects of the old scene that were not kept with DontDestroyOnLoad.</summary>
    public static class SceneManager
    {
        private static Scene active = new Scene { name = "" };

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Object.AllGameObjects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
                {
                    Object.Destroy(go);
                }
                active = new Scene { name = sceneName };
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(sceneName, mode);
            return new AsyncOperation();
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized
    }

    /// <summary>No analytics service is set up: nothing is sent.</summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName) { return AnalyticsResult.NotInitialized; }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) { return AnalyticsResult.NotInitialized; }
    }
}
