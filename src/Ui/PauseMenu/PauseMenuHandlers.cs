/*
 * Two pause-menu event receivers: one is told which GameMenu was chosen, the other that the menu
 * closed.
 */
using UnityEngine.EventSystems;

namespace Ui.PauseMenu
{
    public interface IPauseMenuHandler : IEventSystemHandler
    {
        void OnMenuSelected(GameMenu gameMenu);
    }

    public interface IPauseMenuCloseHandler : IEventSystemHandler
    {
        void OnClose();
    }
}
