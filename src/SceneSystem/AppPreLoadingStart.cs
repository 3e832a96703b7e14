/*
 * Starts the app from the preloading scene. Awake sets up the scene controller, the default ad
 * controller and session tracking. Start waits _startDelay seconds, loads LoadingScene and runs
 * the preloading UI's progress coroutine. When the scene has loaded, progress is set to 100,
 * gameplay tracking starts and the UI hides before the preloading scene is unloaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GlobalAdsService;
using CrossPromoSystem;
using SceneSystem.UI;
using SessionSystem;

namespace SceneSystem
{
    public class AppPreLoadingStart : MonoBehaviour
    {
        [SerializeField] private float _startDelay = 1f;

        [SerializeField] private ScenesName LoadingScene;

        private PreLoadingUIController PreLoadingUi;

        void Awake()
        {
            SceneController.Init(new ScenesLoader());

            // A PreLoadingUIController must exist in the scene, because Start and OnLoadedScene
            // use it without checking for null.
            PreLoadingUi = FindObjectOfType<PreLoadingUIController>();
            GlobalAds.Init(new DefauldGlobalAdController());
            SessionContoller.Init();
        }

        IEnumerator Start()
        {
            yield return new WaitForSeconds(_startDelay);
            SceneController.LoadScene(LoadingScene, onLoadedCallback: () =>
            {
                OnLoadedScene();
                SessionContoller.StartTrackGamePlayEvent();
            });
            StartCoroutine(PreLoadingUi.ChangeProgress(LoadingScene));
        }

        void OnLoadedScene()
        {
            PreLoadingUi.ChangeProgress(100);
            // The preloading scene is unloaded only in Hide's completion callback, after the UI
            // has finished hiding.
            PreLoadingUi.Hide(true, () => SceneController.UnLoadScene(ScenesName.AppPreLoading));
        }
    }
}
