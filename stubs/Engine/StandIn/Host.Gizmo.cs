// Stand-in for the user's pointer on the RTG gizmos (host API, only for the example and the tests):
// hover a handle, leave it, drag it.
using System;
using System.Collections.Generic;
using RTG;
using UnityEngine;

namespace StandIn
{
    public static partial class Host
    {
        /// <summary>The gizmos the gizmo engine keeps, oldest first (none without an engine).</summary>
        public static IReadOnlyList<RTG.Gizmo> EngineGizmos => MonoSingleton<RTGizmosEngine>.Get?.gizmos.ToArray() ?? Array.Empty<RTG.Gizmo>();

        /// <summary>Puts the pointer on a handle of a live, enabled gizmo: raises its PostHoverEnter.</summary>
        public static bool HoverGizmo(RTG.Gizmo gizmo, int handleId = 0)
        {
            if (!GizmoTakesPointer(gizmo)) return false;
            gizmo.Hover(handleId);
            return true;
        }

        /// <summary>Takes the pointer off a hovered gizmo: raises its PostHoverExit.</summary>
        public static void UnhoverGizmo(RTG.Gizmo gizmo) => gizmo.Unhover();

        /// <summary>Drags a live, enabled gizmo by the given steps (move: world units along its axes,
        /// rotation: Euler degrees, scale: change of local scale). The target's IRTTransformGizmoListener
        /// components are asked first and told after each step. False when nothing was transformed.</summary>
        public static bool DragGizmo(RTG.Gizmo gizmo, params Vector3[] deltas) => GizmoTakesPointer(gizmo) && gizmo.ObjectTransformGizmo.Drag(deltas);

        private static bool GizmoTakesPointer(RTG.Gizmo gizmo)
        {
            RTGizmosEngine engine = MonoSingleton<RTGizmosEngine>.Get;
            RTGApp app = MonoSingleton<RTGApp>.Get;
            return gizmo != null && gizmo.IsEnabled && engine != null && engine.gizmos.Contains(gizmo) && (app == null || app.IsPluginActive);
        }
    }
}
