/*
 * Raises OnInterval after every _repeatTimeSeconds of tracked time, up to _maxTimeSeconds, and can
 * pause and resume in the middle of an interval. Each timer is a UniRx Observable.Timer
 * subscription held in _disposables, and disposing that container cancels the pending interval.
 * _startTracker saves when the current interval began and _pauseTracker when the pause began, so
 * resuming schedules only the part that remains. App-pause and ad callbacks drive PauseTrack and
 * ResumeTrack according to the two flags.
 */
using System;
using UniRx;
using UnityEngine;

namespace SessionSystem
{
	public class IntervalTrackerController
	{
		string _session { get; set; }
		int _repeatTimeSeconds = 15;
		int _maxTimeSeconds = 1200;
		bool _useAdsPause = false;
		bool _useAppPause = false;
		DateTracker _dateTracker;
		DateTracker _pauseTracker;
		DateTracker _startTracker;
		TimeSpan _pauseTime;
		CompositeDisposable _disposables;
		int _repeatCount = 0;
		bool _isShowAds = false;
		public TimeSpan StopTime { get; private set; }
		public bool IsStarted { get; protected set; }
		public bool IsPaused { get; protected set; }
		public bool IsStoped { get; protected set; }

		public event Action OnInterval;

		public IntervalTrackerController(string session, bool useAdsPause, bool useAppPause)
		{
			_session = session;
			_useAdsPause = useAdsPause;
			_useAppPause = useAppPause;
			_dateTracker = new DateTracker("date_" + _session);
			_startTracker = new DateTracker("start_" + _session);
			_pauseTracker = new DateTracker("pause_" + _session);
		}

		public void StartTrack()
		{
			if (IsStarted) return;
			IsStoped = false;
			IsStarted = true;
			IsPaused = false;
			_dateTracker.SetStartTime();
			
				StartTimer();
				SessionLogger.LogEvent("START_TRACKING");
		}

		public void PauseTrack()
		{
			if (IsPaused || !IsStarted) return;
			IsPaused = true;
			_pauseTracker.SetStartTime();
			
				PauseTimer();
				SessionLogger.LogEvent("PAUSE_TRACKING");
		}

		public void ResumeTrack()
		{
			if (!IsPaused || !IsStarted) return;
			IsPaused = false;
			// Example: an interval begins at 0 s and is paused at 10 s, so spentSeconds is 10. The
			// timer resumes for 15 - 10 = 5 s, and the interval start is moved back 10 s so that a
			// further pause measures from it.
			var spentSeconds = (int)_pauseTracker.StartTime.Subtract(_startTracker.StartTime).TotalSeconds;
			
				ResumeTimer(_repeatTimeSeconds - spentSeconds);
				_startTracker.SetStartTime(DateTime.Now.AddSeconds(-spentSeconds));
				SessionLogger.LogEvent("RESUME_TRACKING " + (_repeatTimeSeconds - spentSeconds));
		}

		public void StopTrack()
		{
			if (IsStoped || !IsStarted) return;
			if (IsPaused)
			{
				// Time from a pause that is still open at the stop is added to _pauseTime.
				_pauseTime = _pauseTime.Add(_pauseTracker.TimeUntilSaveStart);
			}
			IsStoped = true;
			PauseTimer();
			IsStarted = false;
			IsPaused = false;
			SessionLogger.LogEvent("STOP_TRACKING");
		}

		
		void StartTimer()
		{  
			_repeatCount = 0;
			_startTracker.SetStartTime();
			_disposables = new CompositeDisposable();
			Observable.Timer(TimeSpan.FromSeconds(_repeatTimeSeconds))
                .Subscribe( _ =>  
                {
					OnEndTimer();
                })
                .AddTo(_disposables);   
		}
		void PauseTimer()
		{
			_disposables?.Dispose();
			_disposables = null;
		}
		void ResumeTimer(int seconds){
			_disposables = new CompositeDisposable();
			Observable.Timer(TimeSpan.FromSeconds(seconds))
                .Subscribe( _ =>  
                {
					OnEndTimer();
                })
                .AddTo(_disposables);
		}
		void OnEndTimer()
		{
			_repeatCount++;
			OnInterval?.Invoke();
			// With 15 and 1200 the timer rearms through the 79th interval. The 80th reaches 1200,
			// which is no longer below the limit, so tracking stops after 20 minutes of tracked
			// time.
			if (_repeatCount * _repeatTimeSeconds < _maxTimeSeconds)
			{
				PauseTimer();
				_disposables = new CompositeDisposable();
				_startTracker.SetStartTime();
				Observable.Timer(TimeSpan.FromSeconds(_repeatTimeSeconds))
					.Subscribe(_ =>
					{
						OnEndTimer();
					})
					.AddTo(_disposables);
			}else{
				StopTrack();
				PauseTimer();
			}
		}
		public void OnTrackPause(bool paused){
			// App-pause events are ignored unless app pauses are enabled. They are also ignored
			// while an ad is showing when ad pauses are disabled.
			if (!_useAppPause || ( !_useAdsPause && _isShowAds))
				return;
			if(paused){
				PauseTrack();
			}else{
				ResumeTrack();
			}
		}
		public void OnAdsShown(bool shown)
		{
			// The ad state is recorded even when ad pauses are off, because OnTrackPause reads it.
			_isShowAds = shown;
			if (!_useAdsPause)
				return;
			if (shown)
			{
				PauseTrack();
			}
			else
			{
				ResumeTrack();
			}
		}
	}
}
