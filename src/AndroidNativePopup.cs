using UnityEngine;

public static class AndroidNativePopup
{
    /// <summary>
    /// Shows a short toast through JNI, made on the activity's UI thread as Android requires.
    /// Exceptions are logged rather than thrown, including on platforms without Android.
    /// </summary>
    public static void ShowAndroidToast(string message)
    {
        if (string.IsNullOrEmpty(message))
            return;

        try
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            unityPlayer.Dispose();
            currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
                // 0 is the short toast duration.
                AndroidJavaObject toastObject = toast.CallStatic<AndroidJavaObject>("makeText", currentActivity, message, 0);
                toastObject.Call("show");
                toastObject.Dispose();
                toast.Dispose();
                currentActivity.Dispose();
            }));
        }
        catch (System.Exception e)
        {
            Debug.LogError("ShowAndroidToastError: " + e.Message);
        }
    }
}
