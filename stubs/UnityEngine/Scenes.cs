// Stands in for Unity's scene management: scenes registered by the host, loaded, unloaded and reported by name.
using System;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	internal sealed class SceneData
	{
		static int lastHandle;
		internal readonly string name;
		internal readonly int handle = ++lastHandle;
		internal bool loaded = true;
		internal SceneData(string name) { this.name = name; }
	}

	/// <summary>
	/// Unlike Unity's Scene, this one defines no == or != operators and no handle, path or
	/// buildIndex, so compare scenes with Equals.
	/// </summary>
	public struct Scene : IEquatable<Scene>
	{
		internal readonly SceneData data;
		internal Scene(SceneData data) { this.data = data; }
		public string name => data?.name;
		public bool isLoaded => data != null && data.loaded;
		public bool Equals(Scene other) => data == other.data;
		public override bool Equals(object o) => o is Scene s && Equals(s);
		public override int GetHashCode() => data?.handle ?? 0;
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
		internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);

		public static Scene GetActiveScene() => new Scene(Engine.ActiveScene());
		public static Scene GetSceneByName(string name) => new Scene(Engine.loaded.Find(s => s.name == name));
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.LoadScene(sceneName, mode, false);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.LoadScene(sceneName, mode, true);
		public static AsyncOperation UnloadSceneAsync(string sceneName) => Engine.UnloadScene(Engine.loaded.Find(s => s.name == sceneName));
	}
}
