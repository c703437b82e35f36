// Stand-in for RTG's object transform gizmo: its target object and transform space, and a drag that
// asks the target's IRTTransformGizmoListener components, moves, rotates or scales it and tells them.
using UnityEngine;

namespace RTG
{
    public class ObjectTransformGizmo
    {
        internal readonly ObjectTransformKind kind;

        internal ObjectTransformGizmo(Gizmo gizmo, ObjectTransformKind kind)
        {
            Gizmo = gizmo;
            this.kind = kind;
        }

        public Gizmo Gizmo { get; }

        public GameObject TargetObject { get; private set; }

        public GizmoSpace TransformSpace { get; private set; } = GizmoSpace.Global;

        public void SetTargetObject(GameObject targetObject)
        {
            TargetObject = targetObject;
            RefreshPositionAndRotation();
        }

        public void SetTransformSpace(GizmoSpace transformSpace)
        {
            TransformSpace = transformSpace;
            RefreshPositionAndRotation();
        }

        public void SetEnabled(bool isEnabled) => Gizmo.SetEnabled(isEnabled);

        /// <summary>Puts the handles on the target's pivot, turned with it in local space.</summary>
        public void RefreshPositionAndRotation()
        {
            if (TargetObject == null) return;
            Gizmo.Transform.Position3D = TargetObject.transform.position;
            Gizmo.Transform.Rotation3D = TransformSpace == GizmoSpace.Local ? TargetObject.transform.rotation : Quaternion.identity;
        }

        /// <summary>One drag: each step is a move (world units), a turn (Euler degrees) or a scale change,
        /// along the gizmo's axes. Returns false when the gizmo is off, has no target or a listener refuses.</summary>
        internal bool Drag(Vector3[] steps)
        {
            if (!Gizmo.IsEnabled || TargetObject == null) return false;
            IRTTransformGizmoListener[] listeners = TargetObject.GetComponents<IRTTransformGizmoListener>();
            foreach (IRTTransformGizmoListener listener in listeners)
            {
                if (!listener.OnCanBeTransformed(Gizmo)) return false;
            }
            foreach (Vector3 step in steps)
            {
                if (TargetObject == null) return false;
                Transform target = TargetObject.transform;
                Quaternion axes = Gizmo.Transform.Rotation3D;
                switch (kind)
                {
                    case ObjectTransformKind.Move:
                        target.position += axes * step;
                        break;
                    case ObjectTransformKind.Rotate:
                        target.rotation = axes * Quaternion.Euler(step) * Quaternion.Inverse(axes) * target.rotation;
                        break;
                    case ObjectTransformKind.Scale:
                        target.localScale += step;
                        break;
                }
                RefreshPositionAndRotation();
                foreach (IRTTransformGizmoListener listener in listeners) listener.OnTransformed(Gizmo);
            }
            return true;
        }
    }
}
