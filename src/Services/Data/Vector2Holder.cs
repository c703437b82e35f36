/*
 * Shared asset holding a Vector2, with the change events of DataHolderBase.
 */
using UnityEngine;

namespace Services.Data
{
    [CreateAssetMenu(fileName = "Holder", menuName = "Services/Data/Vector2Holder")]
    public class Vector2Holder : DataHolderBase<Vector2>
    {
    }
}
