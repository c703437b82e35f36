// Stand-in for RTG's gizmo engine: keeps the gizmos made for target objects until they are removed;
// the host hovers and drags them (StandIn/Host.Gizmo.cs).
using System.Collections.Generic;

namespace RTG
{
    public class RTGizmosEngine : MonoSingleton<RTGizmosEngine>
    {
        internal readonly List<Gizmo> gizmos = new List<Gizmo>();

        public ObjectTransformGizmo CreateObjectMoveGizmo() => Create(ObjectTransformKind.Move);

        public ObjectTransformGizmo CreateObjectRotationGizmo() => Create(ObjectTransformKind.Rotate);

        public ObjectTransformGizmo CreateObjectScaleGizmo() => Create(ObjectTransformKind.Scale);

        public void RemoveGizmo(Gizmo gizmo)
        {
            if (gizmo == null) return;
            gizmos.Remove(gizmo);
            gizmo.EndHover();
        }

        private ObjectTransformGizmo Create(ObjectTransformKind kind)
        {
            var gizmo = new Gizmo(kind);
            gizmos.Add(gizmo);
            return gizmo.ObjectTransformGizmo;
        }

        internal override void OnStandInDestroy() => gizmos.Clear();
    }
}
