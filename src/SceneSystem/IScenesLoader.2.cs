/*
 * Loads, reloads and unloads scenes by ScenesName, each with an optional loading screen and
 * completion callback; GetProgress returns a scene's progress as a float.
 */
using System;

namespace SceneSystem
{
    public interface IScenesLoader
    {
        float GetProgress(ScenesName scene);
        void LoadScene(ScenesName scene, ILoadingScreen loadingScreen = null, Action onLoadedCallback = null);
        void ReLoadScene(ScenesName scene, ILoadingScreen loadingScreen = null, Action onLoadedCallback = null);
        void UnLoadScene(ScenesName scene, ILoadingScreen loadingScreen = null, Action onLoadedCallback = null);
    }
}
