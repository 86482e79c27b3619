/*
 * Interface sound effects for menus, popups, likes and episodes, numbered from 0.
 */
namespace Game.Bacon.Sound
{
    public enum SE
    {
        OK,
        CANCEL,
        ROUTE_CHANGE,
        LIKE,
        LOGINBONUS,
        LOVE,
        POPUP_SHOW,
        POPUP_DISMISS,
        EPISODE_RELEASE,
        EPISODE_UNLOCK,
        EPISODE_BRAVE,
    }
}
