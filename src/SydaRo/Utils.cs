/*
 * Wraps native Android helper classes for platform and preference queries, with local fallbacks
 * elsewhere. Init resolves the current activity and creates the PlatformUtils and PreferenceUtils
 * objects under ClassPath. Each query calls into them only when running on Android with Enabled
 * set. Otherwise it returns a local value, such as a random bool, false, an empty string or the
 * device identifier from SystemInfo.
 */
using System;
using AdsSystem;
using UnityEngine;

namespace SydaRo
{
    public static class Utils
    {
        private static AndroidJavaClass _unityPlayerClass;
        private static AndroidJavaObject _unityActivity;
        private static AndroidJavaObject _platformUtils;
        private static AndroidJavaObject _preferenceUtils;

        /// <summary>
        /// Range with int bounds excludes the maximum, so it yields 0 or 1 and this is true about
        /// half the time.
        /// </summary>
        private static bool _randomValue => UnityEngine.Random.Range(0, 2) == 0;
        
        /// <summary>
        /// Init and every query check this flag together with the platform before touching the
        /// native objects.
        /// </summary>
        public static bool Enabled = false;
        public static string ClassPath = "";

        public static void Init()
        {
            if (Application.platform == RuntimePlatform.Android && Enabled)
            {
                _unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                _unityActivity = _unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
                // Uses ClassPath, so it must be assigned before Init; Galrotor.Init does this.
                _platformUtils = new AndroidJavaObject(ClassPath + ".helper.PlatformUtils");
                _preferenceUtils = new AndroidJavaObject(ClassPath + ".helper.PreferenceUtils");
            }
        }
        
        public static bool IsFbCohort()
        {
            if (Application.platform == RuntimePlatform.Android && Enabled)
            {
                return _platformUtils.CallStatic<bool>("isFbCohort", _unityActivity);
            }
            else
            {
                // Each call draws a fresh value, so two calls in a row can disagree.
                bool randomVal = _randomValue;
                Debug.Log("Fb cohort: " + randomVal);
                return randomVal;
            }
        }
        
        public static bool HasInternet()
        {
            if (Application.platform == RuntimePlatform.Android && Enabled)
            {
                return _platformUtils.CallStatic<bool>("hasInternet", _unityActivity);
            }
            else
            {
                bool randomVal = _randomValue;
                Debug.Log("Has internet: " + randomVal);
                return randomVal;
            }
        }
        
        public static bool IsPackageInstalled(string packageName)
        {
            if (Application.platform == RuntimePlatform.Android && Enabled)
            {
                bool result = _platformUtils.CallStatic<bool>("isPackageInstalled", _unityActivity, packageName);
                Debug.Log("PACKAGE " + packageName + " INSTALED : " + result);
                return result;
            }

            return false;
        }
        
        public static string GetDeviceId()
        {
            if (Application.platform == RuntimePlatform.Android && Enabled)
            {
                return _platformUtils.CallStatic<string>("getDeviceId", _unityActivity);
            }

            // Off Android, the id comes from Unity's SystemInfo.
            return SystemInfo.deviceUniqueIdentifier;
        }
        
        public static string GetPlacementByKey(string key)
        {
            if (Application.platform == RuntimePlatform.Android && Enabled)
            {
                return _preferenceUtils.CallStatic<string>("getPlacementByKey", _unityActivity, key);
            }

            return "";
        }
        
        public static AdsRequestType GetAdRequestType()
        {
            if (Application.platform == RuntimePlatform.Android && Enabled)
            {
                var mode = _preferenceUtils.CallStatic<int>("getAdMode", _unityActivity);
                Debug.Log("GetAdMode return: " + mode);
                var type = AdsRequestType.RANDOM;

                // Example: a native mode of 2 gives ADMOB_FACEBOOK, and any value outside 0 to 4
                // keeps the RANDOM default.
                switch (mode)
                {
                    case 0:
                        type = AdsRequestType.ADMOB;
                        break;
                    case 1:
                        type = AdsRequestType.FACEBOOK;
                        break;
                    case 2:
                        type = AdsRequestType.ADMOB_FACEBOOK;
                        break;
                    case 3:
                        type = AdsRequestType.FACEBOOK_ADMOB;
                        break;
                    case 4:
                        type = AdsRequestType.RANDOM;
                        break;
                }

                return type;
            }

            // Off Android the result is FACEBOOK_ADMOB, which differs from the RANDOM default used
            // for an unknown native mode.
            return AdsRequestType.FACEBOOK_ADMOB;
        }

        public static string GetInitTime()
        {
            if (Application.platform == RuntimePlatform.Android && Enabled)
            {
                // Unlike the other queries, this is an instance call on the activity itself rather
                // than on a helper object.
                return _unityActivity.Call<string>("getInitTime");
            }

            // The local fallback formats the current local time as month/day/year with a 24-hour
            // clock.
            return DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"); 
        }

        public static bool IsClientTrust()
        {
            if (Application.platform == RuntimePlatform.Android && Enabled)
            {
                return _preferenceUtils.CallStatic<bool>("isClientTrust", _unityActivity);
            }

            return false;
        }
    }
}
