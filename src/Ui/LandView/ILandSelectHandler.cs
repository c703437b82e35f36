/*
 * Event-system receiver told which city block was selected, as a BlockDto.
 */
using Belvevik.DTO;
using UnityEngine.EventSystems;

namespace Ui.LandView
{
    public interface ILandSelectHandler : IEventSystemHandler
    {
        void OnLandSelect(BlockDto blockDto);
    }
}
