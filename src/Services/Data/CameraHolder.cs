/*
 * Shared asset that holds a Camera and raises change events when it is replaced.
 */
using UnityEngine;

namespace Services.Data
{
    [CreateAssetMenu(fileName = "Holder", menuName = "Services/Data/CameraHolder")]
    public class CameraHolder : DataHolderBase<Camera>
    {
    }
}
