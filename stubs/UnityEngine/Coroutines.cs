// Stands in for Unity's yield instructions, coroutine handles, async operations and the WWW download.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal double wake;
		internal int frame;
		internal bool done;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float seconds;
		double until = -1;
		public WaitForSecondsRealtime(float time) { seconds = time; }
		public override bool keepWaiting
		{
			get
			{
				if (until < 0) until = Engine.unscaled + seconds;
				if (Engine.unscaled < until - 1e-6) return true;
				until = -1;
				return false;
			}
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task<(byte[] data, string error)> task;

		public WWW(string url)
		{
			task = Task.Run(async () =>
			{
				try
				{
					using var r = await client.GetAsync(url).ConfigureAwait(false);
					var data = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					return (data, r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase);
				}
				catch (Exception e) { return (new byte[0], (e.InnerException ?? e).Message); }
			});
		}

		public bool isDone => task.IsCompleted;
		public override bool keepWaiting => !task.IsCompleted;
		public string error => isDone ? task.Result.error : null;
		public byte[] bytes => isDone ? task.Result.data : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
	}
}

namespace UnityEngine.Networking
{
	/// <summary>
	/// UnityWebRequest is empty in this stub, unlike Unity's class, which builds and sends HTTP
	/// requests.
	/// </summary>
	public class UnityWebRequest { }
}
