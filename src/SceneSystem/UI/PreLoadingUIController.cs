/*
 * Drives a loading-screen progress slider, either from an AsyncOperation passed to AddProgress or
 * by polling SceneController for a scene name. Both coroutines write progress times 100 each frame
 * until the 0..1 progress reaches 1, and stop early once _stopChangeProgress is set, which
 * ChangeProgress(float) does.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SceneSystem.UI
{
	public class PreLoadingUIController : ScreenBase
	{
		[SerializeField]private Slider _progressBar;

		private bool _stopChangeProgress;
		private void Awake()
		{
			_progressBar.gameObject.SetActive(true);
		}
		public void ShowUI(System.Action onShown=null)
		{
			Show(false, onShown);
		}

		public void HideUI(System.Action onHide = null)
		{
			Hide(true,onHide);
		}

		public void AddProgress(AsyncOperation progress)
		{
			if (_progressBar != null && progress != null)
			{
				StartCoroutine(ChangeProgress(progress));
			}
		}
		private IEnumerator ChangeProgress(AsyncOperation progress)
		{
			while (progress.progress < 1 && !_stopChangeProgress)
			{

				if (progress == null)
				{
					yield break;
				}
				

				// AsyncOperation.progress runs from 0 to 1, so a value of 0.45 puts the bar at 45.
				_progressBar.value = progress.progress*100; 
				
				yield return null;
			}
			if (_progressBar != null)
			{
				_progressBar.value = 100; 
			}
		}
		
		public IEnumerator ChangeProgress(ScenesName name)
		{
			_stopChangeProgress = false;
			while (SceneController.GetProgress(name) < 1 && !_stopChangeProgress)
			{

				_progressBar.value = SceneController.GetProgress(name) * 100; 
				
				yield return null;
			}
			if (_progressBar != null)
			{
				_progressBar.value = 100; 
			}
		}

		public void ChangeProgress(float progress)
		{
			// Only the ScenesName coroutine clears this flag, so until it runs again, a coroutine
			// started by AddProgress leaves its loop at once and sets the bar to 100.
			_stopChangeProgress = true;
			_progressBar.value = progress;
		}
	}
}
