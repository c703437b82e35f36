// Stand-in for RTG's gizmo: enabled state, the handle's position and rotation, and the hover events
// raised when the host puts the pointer on a handle or takes it off.
using System.Collections.Generic;
using UnityEngine;

namespace RTG
{
    public enum GizmoSpace
    {
        Global,
        Local
    }

    internal enum ObjectTransformKind
    {
        Move,
        Rotate,
        Scale
    }

    public delegate void GizmoPostHoverEnterHandler(Gizmo gizmo, int handleId);

    public delegate void GizmoPostHoverExitHandler(Gizmo gizmo, int handleId);

    public class Gizmo
    {
        internal Gizmo(ObjectTransformKind kind)
        {
            ObjectTransformGizmo = new ObjectTransformGizmo(this, kind);
            if (kind == ObjectTransformKind.Move) MoveGizmo = new MoveGizmo();
        }

        public event GizmoPostHoverEnterHandler PostHoverEnter;

        public event GizmoPostHoverExitHandler PostHoverExit;

        public ObjectTransformGizmo ObjectTransformGizmo { get; }

        /// <summary>The move handles; null on rotation and scale gizmos.</summary>
        public MoveGizmo MoveGizmo { get; }

        public GizmoHandleTransform Transform { get; } = new GizmoHandleTransform();

        public bool IsEnabled { get; private set; } = true;

        public bool IsHovered => HoverHandleId >= 0;

        /// <summary>The handle under the pointer, or -1.</summary>
        public int HoverHandleId { get; private set; } = -1;

        public void SetEnabled(bool isEnabled)
        {
            IsEnabled = isEnabled;
            if (!isEnabled) EndHover();
        }

        internal void Hover(int handleId)
        {
            if (HoverHandleId == handleId) return;
            if (IsHovered) Unhover();
            HoverHandleId = handleId;
            PostHoverEnter?.Invoke(this, handleId);
        }

        internal void Unhover()
        {
            if (!IsHovered) return;
            int handleId = HoverHandleId;
            HoverHandleId = -1;
            PostHoverExit?.Invoke(this, handleId);
        }

        /// <summary>Drops the hover without events, as a gizmo that is switched off or removed raises none.</summary>
        internal void EndHover() => HoverHandleId = -1;
    }

    public class GizmoHandleTransform
    {
        public Vector3 Position3D { get; set; }

        public Quaternion Rotation3D { get; set; } = Quaternion.identity;
    }

    public class MoveGizmo
    {
        internal readonly List<GameObject> vertexSnapTargets = new List<GameObject>();

        public void SetVertexSnapTargetObjects(List<GameObject> targetObjects)
        {
            vertexSnapTargets.Clear();
            if (targetObjects != null) vertexSnapTargets.AddRange(targetObjects);
        }
    }

    public interface IRTTransformGizmoListener
    {
        bool OnCanBeTransformed(Gizmo transformGizmo);

        void OnTransformed(Gizmo transformGizmo);
    }
}
