/*
 * Lists the ad network request orders; each combined member joins network names in one particular
 * sequence, and RANDOM names no fixed order.
 */
namespace AdsSystem
{
    public enum AdsRequestType
    {
        ADMOB,
        FACEBOOK,
        ADMOB_FACEBOOK,
        FACEBOOK_ADMOB,
        IRONSOURCE,
        UNITY,
        UNITY_ADMOB_FACEBOOK,
        UNITY_FACEBOOK_ADMOB,
        UNITY_ADMOB,
        UNITY_FACEBOOK,
        ADMOB_UNITY,
        ADMOB_FACEBOOK_UNITY,
        ADMOB_UNITY_FACEBOOK,
        FACEBOOK_UNITY,
        FACEBOOK_ADMOB_UNITY,
        FACEBOOK_UNITY_ADMOB,
        RANDOM
    }
}
