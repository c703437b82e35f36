using City.Zone;
using UnityEngine.EventSystems;

namespace Ui.Map.ListMap
{
    public interface IZoneSelectHandler : IEventSystemHandler
    {
        void OnZoneSelect(int zoneId);
    }

    /// <summary>
    /// A null place clears the selection.
    /// </summary>
    public interface ISpecialPlaceSelectHandler : IEventSystemHandler
    {
        void OnSpecialPlaceSelect(SpecialPlace specialPlace);
    }
}
