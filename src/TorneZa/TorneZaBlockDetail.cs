/*
 * Exposes one serialized BoxCollider, BuilderCollider, set in the inspector.
 */
using UnityEngine;

namespace TorneZa
{
    public class TorneZaBlockDetail : MonoBehaviour
    {
        [field: SerializeField] public BoxCollider BuilderCollider { get; private set; }
    }
}
