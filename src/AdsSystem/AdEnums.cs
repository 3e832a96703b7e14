/*
 * Names the ad networks, the ad formats and the ad lifecycle events that the controllers log
 * through AdsLogger; the logger passes each as its name.
 */
namespace AdsSystem
{
    public enum AD_SOURCE
    {
        NONE,
        ADMOB,
        FB,
        UNITY,
        IRONSOURCE
    }

    public enum AD_TYPE
    {
        BANNER,
        INTER,
        REWARDED
    }

    public enum AD_EVENT
    {
        REQUEST,
        LOADED,
        FAILED,
        FAILEDONWATCH,
        SHOW,
        IMPRESSION,
        CLICKED,
        CLOSED,
        COMPLETED,
        DISABLE
    }
}
