/*
 * Scales the gizmo's target along the axes enabled on this handle from mouse drag deltas while the
 * handle is selected. Each drag event records the delta and the target's current scale.
 * FixedUpdate adds the delta, scaled by Speed and the fixed time step, to that recorded scale
 * along _scaleAxes. It then clamps each component to [MinScale, MaxScale], rounds the result
 * through GizmoPlacement, and reverts if the target leaves bounds. The handle's own orientation
 * relative to the flattened camera direction chooses which mouse component drives the change, and
 * with which sign.
 */
using UnityEngine;
using UnityEngine.InputSystem.UI;

namespace Builder.Gizmo
{
    public class ScaleGizmo : MonoBehaviour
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

        public float Speed = 2.5f;

        public float MaxScale = 100f;
        public float MinScale = -100f;

        private Vector3 _scaleAxes;
        private MouseHover _mouseHover;
        private GizmoPlacement _gizmoPlacement;
        private GizmoManager _gizmoManager;
        private Vector2 _mouseDelta;
        private Vector2 _lastMouseDelta;
        private Vector2 _delta;
        private Vector3 _startScale;
        private GameInputs _gameInputs;
        private void OnEnable()
        {
            _gameInputs?.Builder.Enable();
            _gizmoPlacement.FixGizmoPosition();
            _gizmoPlacement.FixGizmoRotation();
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
                _mouseDelta = context.ReadValue<Vector2>();
                // The start scale is refreshed on every drag event. Each step therefore builds on
                // the scale at the latest event, not the scale at the press.
                _startScale = Target.transform.localScale;
            };
            // _scaleAxes is built once here; for example, X and Z enabled give (1, 0, 1). Later
            // changes to the flags do not affect it.
            if (XAxis == true)
            {
                _scaleAxes += Vector3.right;
            }
            if (YAxis == true)
            {
                _scaleAxes += Vector3.up;
            }
            if (ZAxis == true)
            {
                _scaleAxes += Vector3.forward;
            }
        }

        private void FixedUpdate()
        {
            _delta = _mouseDelta - _lastMouseDelta;
            if (_gizmoPlacement == null)
            {
                Debug.LogError("add GizmoPlacement on parent");
            }
            // The threshold is strict here (< 0.05). _lastMouseDelta is updated only after a
            // change is applied, so small deltas build up.
            if (_mouseHover.IsSelected == false || _delta.magnitude < 0.05f)
            {
                return;
            }
            int direction = 1;
            bool isUpDownRotationMouse = false;
            float angle = 0;
            Vector2 cross = Vector2.zero;
            Vector3 builderCamDir = _gizmoManager.BuilderCamera.transform.forward;
            builderCamDir.y = 0;
            if (ZAxis == true)
            {
                // The handle's own transform axes are used, so the angle follows the gizmo's
                // rotation rather than the world axes.
                angle = Vector3.Angle(builderCamDir, transform.forward);
                cross = Vector3.Cross(builderCamDir, transform.forward);
            }
            else if (XAxis == true)
            {
                angle = Vector3.Angle(builderCamDir, transform.right);
                cross = Vector3.Cross(builderCamDir, transform.right);
            }
            else
            {
                angle = Vector3.Angle(builderCamDir, transform.up);
                cross = Vector3.Cross(builderCamDir, transform.up);
            }

            // Facing along or against the axis uses vertical mouse motion. The side-on range uses
            // horizontal motion, with the sign flipped when cross.y is positive.
            if (angle >= 120)
            {
                isUpDownRotationMouse = false;
                direction = 1;
            }
            else if (angle <= 60)
            {
                isUpDownRotationMouse = false;
                direction = -1;
            }
            else
            {
                isUpDownRotationMouse = true;
                if (cross.y > 0)
                {
                    direction = -1;
                }
            }
            
            Vector3 lastScale = Target.transform.localScale;

            float result = isUpDownRotationMouse == true ? direction * _mouseDelta.x : direction * _mouseDelta.y;
            // With Speed 2.5 and a 0.02 s fixed step, a result of 10 on the X handle adds 10 ×
            // 0.02 × 2.5 = 0.5 to x.
            Target.transform.localScale = _startScale + result * _scaleAxes * Time.fixedDeltaTime * Speed;
            // Components are clamped before rounding. MinScale defaults to -100, so negative
            // scales pass the clamp.
            Target.transform.localScale = _gizmoPlacement.RoundVector3(new Vector3(CheckScale(Target.transform.localScale.x), CheckScale(Target.transform.localScale.y), CheckScale(Target.transform.localScale.z)));
            if (_gizmoPlacement.IsTargetInBounds() == false)
            {
                // Reverts to the scale before this step, which can differ from _startScale.
                Target.transform.localScale = lastScale;
            }
            _gizmoPlacement.CheckIfTargetIsOutside();
            _gizmoManager.FillTransformPanel();
            _lastMouseDelta = _mouseDelta;
        }

        /// <summary>
        /// Clamps one component into [MinScale, MaxScale]; for example, 120 becomes 100 and -150
        /// becomes -100.
        /// </summary>
        private float CheckScale(float input)
        {
            if (input > MaxScale)
            {
                return MaxScale;
            }
            else if (input < MinScale)
            {
                return MinScale;
            }
            return input;
        }
    }
}
