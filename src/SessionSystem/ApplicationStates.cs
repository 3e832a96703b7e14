/*
 * Combines Unity's application pause and focus callbacks into one game-pause state, and pairs that
 * state with whether an ad is open. OnGamePauseStateChanged fires only on real transitions.
 * OnAdShowStateChanged reports true while an ad is open during a game pause, and false once play
 * resumes after that.
 */
using System;
using UnityEngine;

namespace SessionSystem
{
    public class ApplicationStates : CrossSceneSingelton<ApplicationStates>
    {
        private bool _paused;
        private bool _focused = true;
        private bool _showAd;
        private bool _gamePaused;
        private bool _trackAdShowing;
        public event Action<bool> OnGamePauseStateChanged;
        public event Action<bool> OnAdShowStateChanged;
        void OnApplicationPause(bool pauseStatus){
            _paused = pauseStatus;
            GamePause();
        }
        void OnApplicationFocus(bool hasFocus)
        {
            _focused = hasFocus;
            GamePause();
        }
        void GamePause(){
            // Pausing needs the app both paused and unfocused, and resuming needs it both unpaused
            // and focused. A mixed state, such as focus lost without a pause, leaves the game
            // state unchanged.
            if((_paused && !_focused) && !_gamePaused){
                _gamePaused = true;
                OnGamePauseStateChanged?.Invoke(_gamePaused);
                TrackAddSession();
                return;
            }
            if((!_paused && _focused) && _gamePaused){
                _gamePaused = false;
                OnGamePauseStateChanged?.Invoke(_gamePaused);
                TrackAddSession();
            }
        }

        public void OnShowAd(){
            if(_showAd){
                return;
            }
            _showAd = true;
            TrackAddSession();
        }

        public void OnCloseAd(){
            if(!_showAd){
                return;
            }
            _showAd = false;
            TrackAddSession();
        }

        /// <summary>
        /// Example: after OnShowAd, a pause that also loses focus sets _gamePaused, and true is
        /// raised here. After play resumes, the next call raises false once. True can be raised
        /// again by any call made while both conditions still hold.
        /// </summary>
        public virtual void TrackAddSession(){
            if(_showAd && _gamePaused){
                _trackAdShowing = true;
                OnAdShowStateChanged?.Invoke(true);
                return;
            }
            if(!_gamePaused && _trackAdShowing){
                _trackAdShowing = false;
                OnAdShowStateChanged?.Invoke(false);
            }
        }
    }
}
