/*
 * Names the cross-promo lifecycle events, from init and request to show, click and close, plus the
 * INTER and INCUT formats.
 */
namespace CrossPromoSystem
{
    public enum CROSS_EVENT
    {
        SHOWED,
        CLICKED,
        CLOSED,
        REQUEST,
        LOADED,
        FAILED_LOAD,
        HIDED,
        INITED,
        FAILED_INIT
    }
    public enum CROSS_TYPE
    {
        INTER,
        INCUT,
        SMALL,
        BIG
    }
}
