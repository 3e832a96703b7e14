/*
 * Shows and hides a screen's GameObject, with an optional fade run by a FadeCanvas that is found
 * or added on first use. Flags keep repeated calls from restarting a fade. A call that finds the
 * screen already in, or on its way to, the requested state just invokes its callback at once.
 */
using System;
using UnityEngine;

public class ScreenBase : MonoBehaviour
{
    [SerializeField] float _showSpeed = 6f;
    [SerializeField] float _hideSpeed = 12f;
    bool _hiding = false;
    bool _showing = false;
    bool _isShow = false;
    FadeCanvas _fadeCanvas;

    void GetReferences()
    {
        if(_fadeCanvas == null){
            _fadeCanvas = GetComponent<FadeCanvas>();
            // The shown state is read from activeSelf only the first time references are resolved.
            _isShow = gameObject.activeSelf;
        }
        if (_fadeCanvas == null){
            _fadeCanvas = gameObject.AddComponent<FadeCanvas>();
        }
    }

    public void Hide(bool faded = true, Action onHide = null)
    {
        GetReferences();
        if (_hiding || !_isShow)
		{
			onHide?.Invoke();
			return;
		}
            

		if (faded)
		{
			_hiding = true;
			_fadeCanvas.Out(_hideSpeed, callback: () =>
			{
				_hiding = false;
				gameObject.SetActive(false);
				onHide?.Invoke();
			});
		}
		else
		{
			onHide?.Invoke();
			gameObject.SetActive(false);
		}
		// The screen is marked hidden at once, even though a faded hide deactivates it only when
		// the fade completes.
		_isShow = false;
    }

	public void Show(bool faded = true, Action onShown = null)
	{
		GetReferences();
		if (_showing || _isShow)
		{
			onShown?.Invoke();
			return;
		}
		// Show activates the object in both the faded and the unfaded branch, before anything else
		// happens.
		gameObject.SetActive(true);

		if (faded)
		{
			_showing = true;
			_fadeCanvas.In(_showSpeed, callback: () =>
		   {
			   _showing = false;
			   onShown?.Invoke();
		   });
		}
		else
		{
			onShown?.Invoke();
			_fadeCanvas.Set(1);
		}
		_isShow = true;
	}
}
