/*
 * Rotates the gizmo's target about a world axis from mouse drag deltas while this handle is
 * selected. Each FixedUpdate compares the latest drag delta with the one last applied and skips
 * small changes. The camera's horizontal heading relative to the axis decides whether horizontal
 * or vertical mouse motion drives the rotation, and with which sign. The resulting Euler angles
 * are rounded by GizmoPlacement, out-of-bounds rotations are undone, and the transform panel is
 * refreshed.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;

namespace Builder.Gizmo
{
    public class RotationGizmo : MonoBehaviour
    {
        public GameObject Target
        {
            get
            {
                return _gizmoPlacement.Target;
            }
        }

        public bool XAxis = true;
        public bool YAxis = false;
        public bool ZAxis = false;

        public float Speed = 8f;

        private MouseHover _mouseHover;
        private GizmoPlacement _gizmoPlacement;
        private GizmoManager _gizmoManager;
        private GameInputs _gameInputs;
        private Vector2 _mouseDelta;
        private Vector2 _lastMouseDelta;
        private Vector2 _delta;

        private void OnEnable()
        {
            _gameInputs?.Builder.Enable();
            _gizmoPlacement.FixGizmoPosition();
        }
        private void OnDisable()
        {
            _gameInputs?.Builder.Disable();
        }
        private void Awake()
        {
            _gameInputs = new GameInputs();
            _gameInputs.Builder.Enable();
            _mouseHover = GetComponent<MouseHover>();
            _gizmoPlacement = GetComponentInParent<GizmoPlacement>();
            _gizmoManager = GetComponentInParent<GizmoManager>();
        }

        private void Start()
        {
            _gameInputs.Builder.ClickDrag.performed += context =>
            {
                // Only the latest delta is kept. FixedUpdate reads whatever value is current,
                // whether several drag events or none arrived since the last physics step.
                _mouseDelta = context.ReadValue<Vector2>();
            };
        }

        private void FixedUpdate()
        {
            // _lastMouseDelta changes only after a rotation is applied, so small changes build up.
            // Starting from 0, deltas of 0.03 then 0.06 skip the first step and rotate on the
            // second.
            _delta = _mouseDelta - _lastMouseDelta;
            if (_mouseHover.IsSelected == false || _delta.magnitude <= 0.05f)
            {
                return;
            }
            int direction = 1;
            bool isUpDownRotationMouse = false;
            float angle = 0;
            Vector2 cross = Vector2.zero;
            Vector3 builderCamDir = _gizmoManager.BuilderCamera.transform.forward;
            // Flattened to the ground plane, so camera pitch does not change the angle test.
            builderCamDir.y = 0;

            if (ZAxis == true)
            {
                // For the Y handle the angle stays 0 and falls into the <= 60 branch. The Y
                // rotation below ignores that branch and uses only the horizontal delta.
                angle = Vector3.Angle(builderCamDir, Vector3.forward);
                cross = Vector3.Cross(builderCamDir, Vector3.forward);
            }
            else if (XAxis == true)
            {
                angle = Vector3.Angle(builderCamDir, Vector3.right);
                cross = Vector3.Cross(builderCamDir, Vector3.right);
            }

            // When the camera faces against the axis (>= 120°) or along it (<= 60°), horizontal
            // mouse motion drives the rotation, with opposite signs. Between those angles,
            // vertical motion is used and the sign of the cross product's y picks the direction.
            if (angle >= 120)
            {
                isUpDownRotationMouse = true;
                direction = 1;
            }
            else if (angle <= 60)
            {
                isUpDownRotationMouse = true;
                direction = -1;
            }
            else
            {
                isUpDownRotationMouse = false;
                if (cross.y < 0)
                {
                    direction = -1;
                }
            }
            Quaternion lastRotation = Target.transform.rotation;

            if (XAxis == true)
            {
                // The chosen delta is used directly as degrees per step, about a world axis.
                Target.transform.Rotate(Vector3.right, isUpDownRotationMouse == true ? direction * _mouseDelta.x : direction * _mouseDelta.y, Space.World);
            }
            else if (YAxis == true)
            {
                // Y always uses the negated horizontal delta, whatever the camera angle.
                Target.transform.Rotate(Vector3.up, -_mouseDelta.x, Space.World);
            }
            else if (ZAxis == true)
            {
                Target.transform.Rotate(Vector3.forward, isUpDownRotationMouse == true ? direction * _mouseDelta.x : direction * _mouseDelta.y, Space.World);
            }
            // Each local Euler angle is rounded through GizmoPlacement. The rotation saved in
            // lastRotation lets this step be undone.
            Target.transform.localRotation = Quaternion.Euler(_gizmoPlacement.RoundVector3(new Vector3(Target.transform.localRotation.eulerAngles.x, Target.transform.localRotation.eulerAngles.y, Target.transform.localRotation.eulerAngles.z)));
            if (_gizmoPlacement.IsTargetInBounds() == false)
            {
                // Restores the world rotation captured before this step.
                Target.transform.rotation = lastRotation;
            }
            _gizmoPlacement.CheckIfTargetIsOutside();
            _gizmoManager.FillTransformPanel();
            _lastMouseDelta = _mouseDelta;
        }
    }
}
