/*
 * Builds a transform gizmo for one object from the gizmo engine singleton: a move, rotation or
 * scale gizmo, chosen by the action type. Every kind is bound to the target, set to local space
 * and enabled before it is returned. Callers keep the returned gizmo.
 */
using RTG;
using UnityEngine;
namespace TorneZa.Advanced
{
    public static class AdvancedModeHandler
    {
        public static ObjectTransformGizmo CreateGizmoForObject(AdvanceModeActionType actionType, GameObject targetObject)
        {
            ObjectTransformGizmo handleGizmo = null;
            switch (actionType)
            {
                case AdvanceModeActionType.Move:
                    handleGizmo = MonoSingleton<RTGizmosEngine>.Get.CreateObjectMoveGizmo();
                    handleGizmo.SetTargetObject(targetObject);
                    // Vertex snapping for the move gizmo uses only the target object's own
                    // vertices.
                    handleGizmo.Gizmo.MoveGizmo.SetVertexSnapTargetObjects(new System.Collections.Generic.List<GameObject>() { targetObject });
                    handleGizmo.SetTransformSpace(GizmoSpace.Local);
                    break;
                case AdvanceModeActionType.Rotate:
                    handleGizmo = MonoSingleton<RTGizmosEngine>.Get.CreateObjectRotationGizmo();
                    break;
                case AdvanceModeActionType.Scale:
                    handleGizmo = MonoSingleton<RTGizmosEngine>.Get.CreateObjectScaleGizmo();
                    break;
                default:
                    break;
            }

            handleGizmo.SetTargetObject(targetObject);
            handleGizmo.SetTransformSpace(GizmoSpace.Local);
            handleGizmo.SetEnabled(true);

            return handleGizmo;
        }
    }
}
