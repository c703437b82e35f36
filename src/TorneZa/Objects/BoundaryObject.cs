/*
 * An empty component that only marks a GameObject; it has no behaviour of its own.
 */
using UnityEngine;

namespace TorneZa.Objects
{
    public class BoundaryObject : MonoBehaviour
    {
    }
}
