/*
 * Enumerates player actions, from ad-removal and exit clicks to sessions, and the restart and
 * level-pass events.
 */
namespace GameAnalytics
{
    public enum GAME_ACTION
    {
        REMOVE_ADS_CLICK,
        CLICK_EXIT_UI_BTN,
        CLICK_EXIT_VIRT_BTN,
        CLICK_CLOSE_GAME,
        SESSION
    }

    public enum GAME_EVENT
    {
        RESTART,
        PASSLEVEL
    }
}
