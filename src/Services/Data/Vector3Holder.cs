using UnityEngine;

namespace Services.Data
{
    /// <summary>
    /// Shared value asset whose Value and Change both use Vector3.
    /// </summary>
    [CreateAssetMenu(fileName = "Holder", menuName = "Services/Data/Vector3Holder")]
    public class Vector3Holder : DataHolderBase<Vector3>
    {
    }
}
