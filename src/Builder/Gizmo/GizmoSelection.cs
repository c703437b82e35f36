/*
 * Maps the four toolbar toggles to CurrentActiveGizmo and raises OnGizmoTypeChanged whenever a
 * toggle turns on. Toggles turning off are ignored, so switching between toggles raises the event
 * once.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Builder.Gizmo
{
	public class GizmoSelection : MonoBehaviour
	{
		public Toggle HandGizmoToggle;
		public Toggle MovementGizmoToggle;
		public Toggle RotationGizmoToggle;
		public Toggle ScaleGizmoToggle;
		public UnityEvent OnGizmoTypeChanged;
		public GizmoTypes CurrentActiveGizmo = GizmoTypes.Movement;

		private GizmoTypes _lastGizmo;

		private void Start()
		{
			HandGizmoToggle.onValueChanged.AddListener((selected) =>
			{
				if (!selected)
					return;

				CurrentActiveGizmo = GizmoTypes.Hand;
				OnGizmoTypeChanged?.Invoke();
			});

			MovementGizmoToggle.onValueChanged.AddListener((selected) =>
			{
				if (!selected)
					return;

				CurrentActiveGizmo = GizmoTypes.Movement;
				OnGizmoTypeChanged?.Invoke();
			});

			RotationGizmoToggle.onValueChanged.AddListener((selected) =>
			{
				if (!selected)
					return;

				CurrentActiveGizmo = GizmoTypes.Rotation;
				OnGizmoTypeChanged?.Invoke();
			});

			ScaleGizmoToggle.onValueChanged.AddListener((selected) =>
			{
				if (!selected)
					return;

				CurrentActiveGizmo = GizmoTypes.Scale;
				OnGizmoTypeChanged?.Invoke();
			});
		}

		/// <summary>
		/// Holding the middle button switches to the hand tool and remembers the previous type.
		/// Releasing the button turns that type's toggle back on; if the remembered type was Hand,
		/// nothing changes.
		/// </summary>
		public void HandWithMouseMiddle(InputAction.CallbackContext context)
		{
			if (context.started)
			{
				_lastGizmo = CurrentActiveGizmo;
				HandGizmoToggle.isOn = true;
			}
			else if (context.canceled)
			{
				switch (_lastGizmo)
				{
					case GizmoTypes.Movement:
						MovementGizmoToggle.isOn = true;
						break;
					case GizmoTypes.Rotation:
						RotationGizmoToggle.isOn = true;
						break;
					case GizmoTypes.Scale:
						ScaleGizmoToggle.isOn = true;
						break;
				}
			}
		}
	}
}
