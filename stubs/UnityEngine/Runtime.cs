// Stands in for Unity's runtime services: Time, Input, Application, Screen, SystemInfo, PlayerPrefs, Debug, Random, Resources, TextAsset and JsonUtility.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Fixed at 0.02 in this stub, unlike Unity, which gives the real, unscaled time since the last
	/// frame.
	/// </summary>
	public static class Time
	{
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time => (float)(Engine.inFixed ? Engine.fixedTime : Engine.time);
		public static float deltaTime => Engine.inFixed ? fixedDeltaTime : Engine.dt;
		public static float unscaledDeltaTime => 0.02f;
		public static float realtimeSinceStartup => (float)Engine.unscaled;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}

	public struct Touch
	{
		public int fingerId { get; }
	}

	public static class Input
	{
		/// <summary>
		/// Only button 0 is ever reported in this stub, while Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && Engine.mouseDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && Engine.mouseUp;
		public static bool GetKey(KeyCode key) => Engine.keysNow.Contains(key);
		/// <summary>
		/// True on every frame the key is held, just like GetKey, unlike Unity, which is true only
		/// on the frame the key goes down.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) => Engine.keysNow.Contains(key);
		/// <summary>
		/// Always empty in this stub, while Unity lists the current touches on touch devices.
		/// </summary>
		public static Touch[] touches => new Touch[0];
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
		Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
		Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static string lastOpenedURL { get; internal set; }

		public static RuntimePlatform platform => Engine.Platform;
		public static string identifier => "com.standin.game";
		public static string version => "1.0";
		public static string persistentDataPath => Engine.PersistentDataPath;
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static NetworkReachability internetReachability => Engine.InternetReachability ??
			(NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);

		public static SystemLanguage systemLanguage
		{
			get
			{
				var c = CultureInfo.CurrentUICulture;
				while (!c.IsNeutralCulture && !c.Parent.Equals(CultureInfo.InvariantCulture)) c = c.Parent;
				return Enum.TryParse(c.EnglishName, out SystemLanguage l) ? l : SystemLanguage.Unknown;
			}
		}

		/// <summary>
		/// Records and logs the URL instead of opening it as Unity does.
		/// </summary>
		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
			Debug.Log("Application.OpenURL: " + url);
		}

		internal static void Raise(string condition, string stackTrace, LogType type)
		{
			foreach (LogCallback h in logMessageReceived?.GetInvocationList() ?? new Delegate[0])
				try { h(condition, stackTrace, type); } catch (Exception e) { Console.Error.WriteLine("logMessageReceived handler threw: " + e); }
		}
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed portrait size in this stub, unlike Unity, which gives the current screen or
		/// window size.
		/// </summary>
		public static int width => 1080;
		public static int height => 1920;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				var seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
				return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
			}
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JToken> data;
		static string FilePath => Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, JToken> Data
		{
			get
			{
				if (data != null) return data;
				data = new Dictionary<string, JToken>();
				if (File.Exists(FilePath))
					try { foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties()) data[p.Name] = p.Value; }
					catch (JsonException e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
				return data;
			}
		}

		internal static void Forget() => data = null;
		/// <summary>
		/// Each Set writes the whole file at once, while Unity keeps changes in memory until Save
		/// or quit.
		/// </summary>
		static void Set(string key, JToken value) { Data[key] = value; Save(); }
		static JToken Get(string key, JTokenType type) => Data.TryGetValue(key, out var t) && t.Type == type ? t : null;

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key, int defaultValue = 0) => Get(key, JTokenType.Integer) is JToken t ? (int)t : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Get(key, JTokenType.String) is JToken t ? (string)t : defaultValue;
		public static bool HasKey(string key) => Data.ContainsKey(key);
		public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
		public static void Save() => File.WriteAllText(FilePath, new JObject(Data.Select(kv => new JProperty(kv.Key, kv.Value))).ToString());
	}

	public static class Debug
	{
		public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
		public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
		public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
		// The script's frames only, as Unity gives them: .NET's reflection frames change after a method's first calls.
		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine(exception.StackTrace);
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, Format(new StackTrace(exception, false)));
		}

		static void Write(LogType type, string condition, string stackTrace = null)
		{
			Console.Out.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
			Application.Raise(condition, stackTrace ?? Format(new StackTrace(1, false)), type);
		}

		static string Format(StackTrace trace)
		{
			var sb = new StringBuilder();
			foreach (var f in trace.GetFrames())
			{
				if (!(f.GetMethod() is MethodBase m) || m.DeclaringType == typeof(Debug)) continue;
				if (m.DeclaringType?.FullName?.StartsWith("UnityEngine.StandIn.Engine") != false || m.DeclaringType.Namespace == "System.Reflection" || m.DeclaringType == typeof(RuntimeMethodHandle)) break;
				sb.Append(m.DeclaringType?.FullName).Append(':').Append(m.Name).Append("()\n");
			}
			return sb.ToString();
		}
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, so each run draws the same sequence until InitState, unlike Unity, whose
		/// start seed varies.
		/// </summary>
		static System.Random rng = new System.Random(0);
		public static void InitState(int seed) => rng = new System.Random(seed);
		public static int Range(int minInclusive, int maxExclusive) => minInclusive < maxExclusive ? rng.Next(minInclusive, maxExclusive) : minInclusive;
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text => new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8).ReadToEnd();
		public override string ToString() => text;
	}

	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly Dictionary<string, TextAsset> files = new Dictionary<string, TextAsset>();

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (Engine.resources.TryGetValue(path, out var o) && systemTypeInstance.IsInstanceOfType(o)) return o;
			// Only TextAssets load from disk here; any other type gives null unless registered in
			// Engine.resources, while Unity loads every asset type under Resources.
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			if (!files.TryGetValue(path, out var asset))
			{
				var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
				var dir = Path.GetDirectoryName(file);
				var found = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(file) + ".*")
					.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(file) && textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())) : null;
				files[path] = asset = found == null ? null : new TextAsset(File.ReadAllBytes(found)) { name = Path.GetFileName(path) };
			}
			return asset;
		}
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
		};

		public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
		public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);

		sealed class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
				Engine.SerializedFields(objectType).Where(f => Storable(f.FieldType) && !(typeof(Object).IsAssignableFrom(f.DeclaringType) && f.DeclaringType.Assembly == typeof(Object).Assembly)).Cast<MemberInfo>().ToList();

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}

			static bool Storable(Type t)
			{
				if (t.IsArray) return t.GetArrayRank() == 1 && Storable(t.GetElementType());
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Storable(t.GetGenericArguments()[0]);
				return t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && t.Assembly != typeof(object).Assembly) || Engine.Serializable(t);
			}
		}
	}
}
