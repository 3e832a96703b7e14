/*
 * Defines the contract behind SceneController: load, reload or unload a scene, each optionally
 * behind a loading screen with a completion callback, plus a progress query.
 */
using System;
namespace SceneSystem
{
	public interface IScenesLoader
	{
		void LoadScene(ScenesName scene, ILoadingScreen loadingScreen=null, Action onLoadedCallback=null);
        void ReLoadScene(ScenesName scene, ILoadingScreen loadingScreen=null, Action onLoadedCallback=null);
        void UnLoadScene(ScenesName scene, ILoadingScreen loadingScreen=null, Action onLoadedCallback=null);

        float GetProgress(ScenesName scene);




	}
}
