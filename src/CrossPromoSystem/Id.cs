/*
 * Holds one identifier per mobile platform and returns the one for the running Unity platform.
 * CurrentPlatformId reads Application.platform on every access: Android gets the Android id,
 * iPhone players get the iOS id, and every other platform, the editor included, gets the fixed
 * UnexpectedPlatformId text.
 */
using System;


namespace CrossPromoSystem
{

    [Serializable]
    public class Id
    {

        private string _androidId;
        private string _iosId;


        public Id(string androidId, string iosId)
        {
            _androidId = androidId;
            _iosId = iosId;
        }

        /// <summary>
        /// Puts one value in both slots, so Android and iOS resolve to the same id.
        /// </summary>
        public Id(string sameIds)
        {
            _androidId = sameIds;
            _iosId = sameIds;
        }

        public string AndroidId { get => _androidId; set => _androidId = value; }
        public string IosId { get => _iosId; set => _iosId = value; }

        public string UnexpectedPlatformId => "unexpected_platform";


        public string CurrentPlatformId
        {
            get
            {
                if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
                {
                    return _androidId;
                }
                else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
                {
                    return _iosId;
                }
                else
                {
                    return UnexpectedPlatformId;
                }
            }
        }


    }
}
