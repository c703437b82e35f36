/*
 * Drags the gizmo's target with the mouse while this handle is selected, limited to the axes
 * enabled on the handle. Input callbacks record the press-time target position, the
 * cursor-to-target offset and the current pointer position with its camera depth. FixedUpdate then
 * moves the target, clamps its height between MinY and MaxY, and snaps it through GizmoPlacement.
 * It restores the earlier position if the target leaves bounds. The target, placement rules and
 * camera come from GizmoPlacement and GizmoManager on parent objects, so both must exist above
 * this component.
 */
using UnityEngine;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem;

namespace Builder.Gizmo
{
    [RequireComponent(typeof(MouseHover))]
    public class MovementGizmo : MonoBehaviour
    {
        public GameObject Target
        {
            get
            {
                return gizmoPlacement.Target;
            }
        }
        public float MinY = 0.3f;
        public float MaxY = 20f;

        public bool XAxis = true;
        public bool YAxis = false;
        public bool ZAxis = false;

        public float Speed = 10f;

        private MouseHover mouseHover;
        private GizmoPlacement gizmoPlacement;
        private GizmoManager gizmoManager;
        private GameInputs gameInputs;
        private Vector3 mousePosition;
        private Vector3 mouseDelta;
        private Vector3 lastMouseDelta;
        private Vector3 targetStartPosition = Vector3.zero;
        private Vector3 offset = Vector3.zero;
        private bool started;

        private void OnEnable()
        {
            // The input actions follow the component's enabled state, so a disabled handle
            // receives no clicks.
            gameInputs?.Builder.Enable();
        }
        private void OnDisable()
        {
            gameInputs?.Builder.Disable();
        }
        private void Awake()
        {
            // Each handle owns its own GameInputs instance, so its callbacks are registered and
            // enabled independently of other gizmos.
            gameInputs = new GameInputs();
            gameInputs.Builder.Enable();
            mouseHover = GetComponent<MouseHover>();
            gizmoPlacement = GetComponentInParent<GizmoPlacement>();
            gizmoManager = GetComponentInParent<GizmoManager>();
        }

        private void Start()
        {
            // On press, this stores the target position and the world offset between the target
            // and the cursor. The offset is taken at the target's depth along the camera's forward
            // axis; for example, a target 12 units ahead gives z = 12. This keeps the grab point
            // under the cursor while dragging.
            gameInputs.Builder.ClickPosition.started += context =>
            {
                if (Target == null)
                {
                    return;
                }
                targetStartPosition = Target.transform.position;
                mousePosition = Mouse.current.position.ReadValue();
                offset = targetStartPosition - gizmoManager.BuilderCamera.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, Vector3.Dot(targetStartPosition - gizmoManager.BuilderCamera.transform.position, gizmoManager.BuilderCamera.transform.forward)));
                started = true;
            };
            gameInputs.Builder.ClickPosition.performed += context =>
            {
                if (Target == null)
                {
                    return;
                }
                // Keeps the screen x and y and sets z to the target's current camera depth, so
                // ScreenToWorldPoint in the movement methods lands at the target's distance.
                mousePosition = context.ReadValue<Vector2>();
                mousePosition.z = Vector3.Dot(Target.transform.position - gizmoManager.BuilderCamera.transform.position, gizmoManager.BuilderCamera.transform.forward);
            };
            // Releasing clears the drag state, so TwoAxisMovement does nothing until the next
            // press.
            gameInputs.Builder.ClickPosition.canceled += context =>
            {
                targetStartPosition = Vector3.zero;
                offset = Vector3.zero;
                started = false;
            };
            gameInputs.Builder.ClickDrag.performed += context =>
            {
                lastMouseDelta = mouseDelta;
                mouseDelta = context.ReadValue<Vector2>();
            };
        }

        private void FixedUpdate()
        {
            if (mouseHover.IsSelected == false)
            {
                return;
            }
            // Only the X-only and Z-only handles use OneAxisMovement. Every other flag
            // combination, including Y-only, goes through TwoAxisMovement.
            if (XAxis == true && YAxis == false && ZAxis == false)
            {
                OneAxisMovement();
            }
            else if (XAxis == false && YAxis == false && ZAxis == true)
            {
                OneAxisMovement();
            }
            else
            {
                TwoAxisMovement();
            }
            Target.transform.position = gizmoPlacement.GetFixedTargetPosition();
            // This snapped position is the fallback if the move below leaves bounds.
            Vector3 lastPosition = Target.transform.position;

            TwoAxisMovement();
            // Y is clamped to [MinY, MaxY] before FixPosition and rounding. With the defaults, a
            // drag to y = 25 ends at 20 and a drag to y = 0.1 ends at 0.3.
            Target.transform.position = gizmoPlacement.RoundVector3(gizmoPlacement.FixPosition(new Vector3(Target.transform.position.x, Target.transform.position.y > MaxY ? MaxY : Target.transform.position.y < MinY ? MinY : Target.transform.position.y, Target.transform.position.z)));
            if (gizmoPlacement.IsTargetInBounds() == false)
            {
                Target.transform.position = lastPosition;
            }
            // Runs after the final position is settled, so the gizmo, the transform panel and the
            // gizmo refresh all reflect it.
            gizmoPlacement.CheckIfTargetIsOutside();
            gizmoPlacement.FixGizmoPosition();
            gizmoManager.FillTransformPanel();
            gizmoManager.RefreshGizmo();
        }

        public void OneAxisMovement()
        {
            // Y is chosen only when X is false. With the default flags the axis is the target's
            // local right.
            Vector3 axis = XAxis == true ? Target.transform.right : YAxis == true ? Target.transform.up : Target.transform.forward;
            Vector3 mouseWorldPos = gizmoManager.BuilderCamera.ScreenToWorldPoint(mousePosition);
            mouseWorldPos += offset;
            // World components for disabled axes are zeroed before projecting onto the axis.
            mouseWorldPos.x = XAxis == true ? mouseWorldPos.x : 0;
            mouseWorldPos.y = YAxis == true ? mouseWorldPos.y : 0;
            mouseWorldPos.z = ZAxis == true ? mouseWorldPos.z : 0;
            mouseWorldPos = Vector3.Project(mouseWorldPos, axis);
            // Translate defaults to local space. The normalized vector moves the target one unit
            // per FixedUpdate whatever the cursor distance, and a zero projection moves nothing.
            Target.transform.Translate(mouseWorldPos.normalized);
        }
        public void TwoAxisMovement()
        {
            // Without a recorded press, the offset and start position are not set from a click, so
            // nothing moves.
            if (!started)
            {
                return;
            }
            Vector3 newPoint = gizmoManager.BuilderCamera.ScreenToWorldPoint(mousePosition) + offset;
            // Disabled axes keep the press-time coordinate; for example, a handle with Y disabled
            // keeps the starting height.
            newPoint.x = XAxis == true ? newPoint.x : targetStartPosition.x;
            newPoint.y = YAxis == true ? newPoint.y : targetStartPosition.y;
            newPoint.z = ZAxis == true ? newPoint.z : targetStartPosition.z;
            Target.transform.position = newPoint;
        }
        /// <summary>
        /// Places a target under the cursor at a camera depth of 10 units, with its height forced
        /// to MinY. That point also becomes the drag start position.
        /// </summary>
        public void ChangePositionToCursor(GameObject target)
        {
            Vector2 mousePos = Mouse.current.position.ReadValue();
            Vector3 mouseWorldPos = gizmoManager.BuilderCamera.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, 10));
            mouseWorldPos.y = MinY;
            target.transform.position = mouseWorldPos;
            targetStartPosition = mouseWorldPos;
        }
        /// <summary>
        /// Places a target at the world point 10 units in front of the screen centre, with y set to
        /// 0. Unlike ChangePositionToCursor, it ignores MinY and leaves targetStartPosition
        /// unchanged.
        /// </summary>
        public void ChangePositionToViewport(GameObject target)
        {
            Vector3 middlePos = gizmoManager.BuilderCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10));
            middlePos.y = 0;
            target.transform.position = middlePos;
        }
    }
}
