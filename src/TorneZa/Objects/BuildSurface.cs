/*
 * Marks a scene object with the placement surface type it offers.
 */
using UnityEngine;

namespace TorneZa.Objects
{
    public class BuildSurface : MonoBehaviour
    {
        [SerializeField] private BuildableObjectSurfacePlacement surfaceType;
        
        public BuildableObjectSurfacePlacement SurfaceType => surfaceType;
    }
}
