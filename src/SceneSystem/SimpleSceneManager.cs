/*
 * Starts additive loads and unloads by scene name and turns Unity's global sceneLoaded and
 * sceneUnloaded events back into per-request callbacks. Each request stores its callback in a
 * static dictionary keyed by name, and the matching event invokes and then removes it. Load
 * requests also keep their AsyncOperation under that name for progress queries, until the next
 * load of that name. All state is static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SceneSystem
{
    public class SimpleSceneManager
    {
        /// <summary>
        /// Each of these holds one entry per scene name, so only one unload and one load of a given
        /// scene can be pending at a time.
        /// </summary>
        private static Dictionary<string, Action> _unloadedSceneCallbacks;
        private static Dictionary<string, Action> _loadedSceneCallbacks;

        private static Dictionary<string, AsyncOperation> _sceneProgrees;
		
		
        /// <summary>
        /// This runs once, before the class is first used, so the handlers are subscribed exactly
        /// once.
        /// </summary>
        static SimpleSceneManager()
        {
	        
            _unloadedSceneCallbacks = new Dictionary<string, Action>();
            _loadedSceneCallbacks = new Dictionary<string, Action>();
            _sceneProgrees = new Dictionary<string, AsyncOperation>();

            SceneManager.sceneLoaded += AdditiveSceneLoaded;
            SceneManager.sceneUnloaded += SceneUnloadComplete;
		    
        }

        public static void LoadAdditively(string sceneName, Action callback = null)
        {
            Debug.Log("Loading " + sceneName);
		    
            // Dictionary.Add throws ArgumentException while a load of the same name is pending,
            // and the load is then never started.
            _loadedSceneCallbacks.Add(sceneName, callback);
	        
            _sceneProgrees[sceneName] = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }
        private static void AdditiveSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (_loadedSceneCallbacks.Count == 0)
            {
                return;
            }

            // Matches are collected before any callback runs, because callbacks start new loads
            // that add to this dictionary, and it must not change during enumeration.
            var signaledScenes = new List<string>();
            var signaledCallbacks = new List<Action>();

            foreach (var keyValue in _loadedSceneCallbacks)
            {
                if (keyValue.Key == scene.name)
                {
                    if (keyValue.Value != null)
                    {
                        signaledCallbacks.Add(keyValue.Value);
                    }

                    signaledScenes.Add(keyValue.Key);
                }
            }
	        
            if (signaledCallbacks.Count > 0)
            {
                foreach (var signaledCallback in signaledCallbacks)
                {
                    
                    signaledCallback.Invoke();
                }
            }
            
            if (signaledScenes.Count > 0)
            {
                foreach (var signaledScene in signaledScenes)
                {
                    _loadedSceneCallbacks.Remove(signaledScene);
                }
            }
        }

        public static void Unload(string sceneName, Action callback = null)
        {
            Debug.Log("UnLoading " + sceneName);
            _unloadedSceneCallbacks.Add(sceneName, callback);
            SceneManager.UnloadSceneAsync(sceneName);
        }

        /// <summary>
        /// Here the callbacks run inside the enumeration, so a callback must not call Unload, which
        /// adds to the dictionary being enumerated.
        /// </summary>
        private static void SceneUnloadComplete(Scene scene)
        {

            if (_unloadedSceneCallbacks.Count == 0)
            {
                return;
            }
            var signaledScenes = new List<string>();

            foreach (var keyValue in _unloadedSceneCallbacks)
            {
                if (keyValue.Key == scene.name)
                {
                    if (keyValue.Value != null)
                    {
                        keyValue.Value.Invoke();
                    }

                    signaledScenes.Add(keyValue.Key);
                }
            }

            if (signaledScenes.Count > 0)
            {
                foreach (var signaledScene in signaledScenes)
                {
                    _unloadedSceneCallbacks.Remove(signaledScene);
                }
            }



        }


        /// <summary>
        /// Returns the last load's AsyncOperation.progress, which runs from 0 to 1 and stays 1 once
        /// the scene has loaded; 0 for a scene never loaded.
        /// </summary>
        public static float GetLoadingProgress(ScenesName scene)
        {
            if (_sceneProgrees == null ||
                _sceneProgrees.Count==0|| 
                !_sceneProgrees.ContainsKey(scene.ToString())|| 
                _sceneProgrees[scene.ToString()] == null)
            {
                return 0;
            }
            return _sceneProgrees[scene.ToString()].progress;
        }
        
        public static AsyncOperation GetLoadingAsyncOperation(ScenesName scene)
        {
            if (_sceneProgrees == null ||
                _sceneProgrees.Count==0|| 
                !_sceneProgrees.ContainsKey(scene.ToString())|| 
                _sceneProgrees[scene.ToString()] == null)
            {
                return null;
            }
            return _sceneProgrees[scene.ToString()];
        }
    }
}
