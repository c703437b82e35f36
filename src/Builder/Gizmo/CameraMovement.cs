/*
 * Drives the builder camera from the Builder input actions: held movement keys fly it along its
 * own facing, the look axis turns it, scroll zooms and drag pans. Input callbacks only update
 * shared state (movement, speed, yaw, pitch) or nudge the transform. LateUpdate applies the
 * movement, decides whether scrolling is allowed, and then clamps the camera. On enable the camera
 * returns to InitialePlace, and CameraBound is rebuilt from BlockBound, so the camera limits
 * follow the block being edited.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Builder.Gizmo
{
	[RequireComponent(typeof(PhysicsRaycaster))]
	public class CameraMovement : MonoBehaviour
	{
		public BoxCollider BlockBound;
		public BoxCollider CameraBound;
		public float MinY = 2f;
		public Vector3 InitialePlace;
		public PhysicsRaycaster ModelBuilderRaycaster;
		[SerializeField] private float movementSpeed = 5f;
		[SerializeField] private float fastMovementSpeed = 10f;
		[SerializeField] private float lookSpeedH = 1f;
		[SerializeField] private float lookSpeedV = 1f;
		[SerializeField] private float zoomSpeed = 1f;
		[SerializeField] private float dragSpeed = 1f;

		private float speed = 5f;

		private Vector3 movement;

		// Current camera rotation.
		private float yaw;
		private float pitch;

		private GameInputs gameInputs;
		private bool canScroll;
		private Camera builderCamera;

		/// <summary>
		/// Unity runs Awake before the first OnEnable, so later re-enables reuse the input actions
		/// that Awake created.
		/// </summary>
		private void OnEnable()
		{
			if (gameInputs != null)
				gameInputs.Builder.Enable();

			transform.position = InitialePlace;
			yaw = transform.eulerAngles.y;
			pitch = transform.eulerAngles.x;

			CameraBound.transform.position = BlockBound.transform.position;
			CameraBound.transform.rotation = BlockBound.transform.rotation;
			// lossyScale becomes CameraBound's local scale, so the box's size below is in the same
			// units as BlockBound's size.
			CameraBound.transform.localScale = BlockBound.transform.lossyScale;

			// The camera may stray 0.25 past each side of the block in X and Z, but not higher
			// than the block box.
			CameraBound.size = BlockBound.size + new Vector3(.5f, 0f, .5f);
			CameraBound.center = BlockBound.center;
		}

		private void OnDisable()
		{
			if (gameInputs == null)
				return;

			gameInputs.Builder.Disable();
		}

		private void Awake()
		{
			ModelBuilderRaycaster = GetComponent<PhysicsRaycaster>();
			builderCamera = GetComponent<Camera>();

			gameInputs = new GameInputs();
			gameInputs.Builder.Enable();
		}

		private void Start()
		{
			gameInputs.Builder.CameraSpeed.performed += context =>
			{
				speed = fastMovementSpeed;
			};

			gameInputs.Builder.CameraSpeed.canceled += context =>
			{
				speed = movementSpeed;
			};

			gameInputs.Builder.CameraMovement.performed += context =>
			{
				// While left Ctrl is held, new values are ignored and the last movement vector
				// stays in effect.
				if (UnityEngine.InputSystem.Keyboard.current != null && UnityEngine.InputSystem.Keyboard.current.leftCtrlKey.isPressed)
					return;

				var direction = context.ReadValue<Vector2>();
				movement = new Vector3(direction.x, 0f, direction.y);
			};

			gameInputs.Builder.CameraMovement.canceled += context =>
			{
				movement = Vector3.zero;
			};

			gameInputs.Builder.CameraLook.performed += context =>
			{
				var direction = context.ReadValue<Vector2>();
				yaw += lookSpeedH * direction.x;
				// Vertical input is subtracted, so a positive Y value lowers pitch and tilts the
				// view up; roll is kept at zero.
				pitch -= lookSpeedV * direction.y;
				transform.eulerAngles = new Vector3(pitch, yaw, 0.0f);
			};

			gameInputs.Builder.CameraZoom.performed += context =>
			{
				// canScroll comes from the latest LateUpdate, so the wheel only zooms while the
				// pointer is inside the viewport and not over UI.
				if (!canScroll)
					return;

				var scroll = context.ReadValue<float>();
				transform.Translate(0, 0, scroll * zoomSpeed * Time.deltaTime, Space.Self);
			};

			gameInputs.Builder.CameraDrag.performed += context =>
			{
				var dragDirection = context.ReadValue<Vector2>();
				Drag(dragDirection);
			};
		}

		private void LateUpdate()
		{
			if (movement.magnitude > 0.01f)
			{
				// Rotating the input by the camera rotation makes forward follow the pitch, so
				// moving forward while looking down also lowers the camera.
				var directionByDevice = transform.rotation * movement;
				transform.position += directionByDevice * Time.deltaTime * (speed);
			}

			var viewportPosition = builderCamera.ScreenToViewportPoint(UnityEngine.InputSystem.Mouse.current.position.ReadValue());
			canScroll = viewportPosition.x >= 0f && viewportPosition.x <= 1f && viewportPosition.y >= 0f && viewportPosition.y <= 1f && !EventSystem.current.IsPointerOverGameObject();
			FixPosition();
		}

		public void Drag(Vector2 delta)
		{
			// Signs are inverted so the scene follows the pointer: dragging right moves the camera
			// left along its local X.
			transform.Translate(-delta.x * Time.deltaTime * dragSpeed, -delta.y * Time.deltaTime * dragSpeed, 0f, Space.Self);
		}

		private void FixPosition()
		{
			var pos = transform.position;

			// ClosestPoint leaves a point inside the box unchanged and pulls an outside point onto
			// the nearest surface.
			pos = CameraBound?.ClosestPoint(pos) ?? pos;

			// The floor is applied after the box clamp, so it wins: with MinY 2, a clamped y of
			// 1.5 becomes 2.
			pos.y = pos.y <= MinY ? MinY : pos.y;

			transform.position = pos;
		}
	}
}
