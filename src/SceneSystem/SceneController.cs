/*
 * Gives one static entry point that forwards every scene request to an IScenesLoader: a
 * ScenesLoader by default, or whatever Init last supplied. Each call wraps the caller's callback
 * in a lambda, so the loader always receives a non-null action even when the caller passed none.
 */
using System;

namespace SceneSystem
{
    public static class SceneController
    {
        private static IScenesLoader _scenesLoader =new ScenesLoader();

        /// <summary>
        /// Requests already in flight keep using the loader they started on; only later calls go to
        /// the new one.
        /// </summary>
        public static void Init(IScenesLoader scenesLoader)
        {
            _scenesLoader = scenesLoader;
        }

        public static void LoadScene(ScenesName scene,ILoadingScreen loadingScreen=null, Action onLoadedCallback= null)
        {
            _scenesLoader.LoadScene(scene, loadingScreen,()=>
            {
                onLoadedCallback?.Invoke();
            });
        }

        public static void ReLoadScene(ScenesName scene, ILoadingScreen loadingScreen = null, Action onLoadedCallback = null)
        {
            _scenesLoader.ReLoadScene(scene, loadingScreen, () =>
            {
                onLoadedCallback?.Invoke();
            });
        }

        public static void UnLoadScene(ScenesName scene, ILoadingScreen loadingScreen = null, Action onLoadedCallback = null)
        {
            _scenesLoader.UnLoadScene(scene, loadingScreen, () =>
            {
                onLoadedCallback?.Invoke();
            });
        }


        public static float GetProgress(ScenesName scene)
        {
            return _scenesLoader.GetProgress(scene);
        }

	
    }
}
