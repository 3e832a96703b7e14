/*
 * Loads, reloads and unloads scenes through SimpleSceneManager, optionally behind a loading screen
 * that is itself an additive scene. With a screen, every step starts from the previous step's
 * callback: load the screen scene, show it, do the scene work, run the caller's callback, hide the
 * screen, then unload the screen scene. Without a screen, only the scene work and the caller's
 * callback run.
 */
using System;

namespace SceneSystem
{
    public class ScenesLoader : IScenesLoader
    {
        public void LoadScene(ScenesName scene, ILoadingScreen loadingScreen = null, Action onLoadedCallback= null)
        {
            if (loadingScreen != null)
            {
		
			    // Show is only called once the screen scene has loaded, and the target load only
			    // once Show reports completion, so the target starts loading only after the screen
			    // has shown.
			    SimpleSceneManager.LoadAdditively(loadingScreen.Scene.ToString(),() =>{
			    	loadingScreen.Show(() =>
				    {
                        SimpleSceneManager.LoadAdditively(scene.ToString(),() =>
                        { onLoadedCallback?.Invoke();
                            loadingScreen.Hide(()=>
                            {
                                SimpleSceneManager.Unload(loadingScreen.Scene.ToString());
                            });
                        });

                        // This must follow the LoadAdditively call above, because the operation is
                        // stored only once that load starts; before then this returns null.
                        loadingScreen.AddProgress(SimpleSceneManager.GetLoadingAsyncOperation(scene));
                    });

				    
			    });
            }
            else
            {
                SimpleSceneManager.LoadAdditively(scene.ToString(), () =>
                {
                    onLoadedCallback?.Invoke();
                });
                
            }

        }

        public void ReLoadScene(ScenesName scene, ILoadingScreen loadingScreen = null, Action onLoadedCallback = null)
        {
            if (loadingScreen != null)
            {
		
			    SimpleSceneManager.LoadAdditively(loadingScreen.Scene.ToString(),() =>{
			    	loadingScreen.Show(() =>
				    {
                        // The scene is unloaded first and is loaded again only from the unload
                        // callback.
                        SimpleSceneManager.Unload(scene.ToString(), () =>
                        {
                            SimpleSceneManager.LoadAdditively(scene.ToString(), () =>
                            {
                                onLoadedCallback?.Invoke();
                                loadingScreen.Hide(() =>
                                {
                                    SimpleSceneManager.Unload(loadingScreen.Scene.ToString());
                                });
                            });
                            loadingScreen.AddProgress(SimpleSceneManager.GetLoadingAsyncOperation(scene));
                        });

                        

                    });

				    
			    });
            }
            else
            {
                SimpleSceneManager.Unload(scene.ToString(), () =>
                {
                    SimpleSceneManager.LoadAdditively(scene.ToString(), () =>
                    {
                        onLoadedCallback?.Invoke();
                    });
                });
            }
        }

        /// <summary>
        /// The loadingScreen argument is ignored here; the callback fires when Unity reports the
        /// scene unloaded.
        /// </summary>
        public void UnLoadScene(ScenesName scene, ILoadingScreen loadingScreen = null, Action onLoadedCallback = null)
        {
                    SimpleSceneManager.Unload(scene.ToString(), () =>
                    {
                        onLoadedCallback?.Invoke();
                    });
        }


        public float GetProgress(ScenesName scene)
        {
            return SimpleSceneManager.GetLoadingProgress(scene);
        }
    }
}
