using UnityEngine.EventSystems;

namespace CustomAvatar
{
    /// <summary>
    /// Receivers of the avatar menu's events, reached with ExecuteEvents.ExecuteHierarchy.
    /// </summary>
    public interface IAvatarRotatorHandler : IEventSystemHandler
    {
        void OnRotate(string direction);
    }

    public interface IAvatarSwapperHandler : IEventSystemHandler
    {
        void OnAvatarSwap(string avatarName);
    }

    public interface IBodyPartHandler : IEventSystemHandler
    {
        void OnBodyPartChanged(string id, int index);
    }
}
