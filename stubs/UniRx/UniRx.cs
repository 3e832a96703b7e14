// Stands in for the UniRx reactive extensions: Observable.Timer on the frame loop, Subscribe, AddTo and CompositeDisposable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
	public static class Observable
	{
		// Fires 0 once, on the main thread, after dueTime of scaled game time, as Unity's default scheduler does.
		public static IObservable<long> Timer(TimeSpan dueTime) => new TimerObservable((float)dueTime.TotalSeconds);

		sealed class TimerObservable : IObservable<long>
		{
			readonly float seconds;

			public TimerObservable(float seconds) { this.seconds = seconds; }

			public IDisposable Subscribe(IObserver<long> observer)
			{
				var subscription = new Subscription();
				TimerRunner.Instance.StartCoroutine(Wait(observer, subscription));
				return subscription;
			}

			IEnumerator Wait(IObserver<long> observer, Subscription subscription)
			{
				yield return new WaitForSeconds(seconds);
				if (subscription.disposed) yield break;
				observer.OnNext(0);
				if (!subscription.disposed) observer.OnCompleted();
			}
		}

		sealed class Subscription : IDisposable
		{
			internal bool disposed;
			public void Dispose() => disposed = true;
		}

		sealed class TimerRunner : MonoBehaviour
		{
			static TimerRunner instance;

			internal static TimerRunner Instance
			{
				get
				{
					if (instance == null)
					{
						var go = new GameObject("[UniRx]");
						DontDestroyOnLoad(go);
						instance = go.AddComponent<TimerRunner>();
					}
					return instance;
				}
			}
		}
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new ActionObserver<T>(onNext));

		sealed class ActionObserver<T> : IObserver<T>
		{
			readonly Action<T> onNext;

			public ActionObserver(Action<T> onNext) { this.onNext = onNext; }

			public void OnNext(T value) => onNext(value);
			public void OnError(Exception error) => ExceptionDispatchInfo.Capture(error).Throw();
			public void OnCompleted() { }
		}
	}

	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
		{
			container.Add(disposable);
			return disposable;
		}
	}

	// Disposes what it holds on Dispose.
	public sealed class CompositeDisposable : IDisposable
	{
		readonly List<IDisposable> items = new List<IDisposable>();

		/// <summary>
		/// An item added after Dispose stays undisposed in this stub, while UniRx disposes it at
		/// once.
		/// </summary>
		public void Add(IDisposable item) => items.Add(item);

		public void Dispose()
		{
			foreach (var item in items) item.Dispose();
			items.Clear();
		}
	}
}
