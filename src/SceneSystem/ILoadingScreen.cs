/*
 * Defines the scene names and a loading screen contract: Show and Hide take completion callbacks,
 * AddProgress takes a Unity AsyncOperation, and ChangeProgress takes a scene name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SceneSystem
{
    public enum ScenesName
    {
        AppPreLoading,
        Game,
        Loading,
        Main,
        MainMenu,
        GameLevel
    }

    public interface ILoadingScreen
    {
        ScenesName Scene { get; }
        void Show(Action callback = null);
        void Hide(Action callback = null);

        void AddProgress(AsyncOperation progress);

        void ChangeProgress(ScenesName name);
    }
}
