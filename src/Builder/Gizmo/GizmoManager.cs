/*
 * Owns the builder's current selection. Objects registered with ObjectAdded become
 * SelectableObjects on the BuilderModel layer, and their selection events lead to SelectObject
 * unless the pointer is over a gizmo handle. The selected object moves to the BuilderSelectedModel
 * layer and gets a transform gizmo from AdvancedModeHandler that matches GizmoSelection's active
 * type. That gizmo is rebuilt through ShowGizmo whenever the selection or the gizmo type changes.
 * The gizmo's hover events set hoverOnGizmo, and the transform panel shows the values of the
 * selected object.
 */
using TorneZa.Advanced;
using RTG;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Builder.Gizmo
{
	public class GizmoManager : MonoBehaviour
	{
		[SerializeField] private BuilderData builderData;
		public GizmoSelection GizmoSelection;
		public GizmoTransform GizmoTransform;
		public GizmoPlacement MovementGizmo;
		public GizmoPlacement RotationGizmo;
		public GizmoPlacement ScaleGizmo;
		public MovementGizmo XZAxis;
		public Camera BuilderCamera;
		public CameraMovement BuilderCameraMovment;
		public SelectableObject SelectedObject;

		private GameInputs gameInputs;
		/// <summary>
		/// The gizmo that ShowGizmo created most recently; it is torn down before a new one is
		/// made.
		/// </summary>
		private RTG.Gizmo lastGizmo;

		/// <summary>
		/// True while the pointer is over a handle of lastGizmo; while it is set, object clicks do
		/// not change the selection.
		/// </summary>
		private bool hoverOnGizmo;

		private void OnEnable()
		{
			if (gameInputs != null)
				gameInputs.Builder.Enable();

			GizmoTransform.gameObject.SetActive(false);

			GizmoSelection.OnGizmoTypeChanged.AddListener(() =>
			{
				ShowGizmo();
			});

			// Aligns the scene grid's rotation angles to the Y rotation of
			// builderData.BlockRotation, with X and Z at zero.
			MonoSingleton<RTSceneGrid>.Get.Settings.RotationAngles = new Vector3(0, builderData.BlockRotation.eulerAngles.y, 0);
		}

		private void OnDisable()
		{
			if (gameInputs != null)
				gameInputs.Builder.Disable();

			if (SelectedObject == null)
				return;

			// Clearing the selection first makes ShowGizmo only remove the old gizmo.
			SelectedObject = null;
			ShowGizmo();
		}

		private void Awake()
		{
			gameInputs = new GameInputs();
			gameInputs.Builder.Enable();
		}

		private void Start()
		{
			gameInputs.Builder.CancelSelection.performed += context =>
			{
				DeselectObject();
			};
		}

		public void ObjectAdded(GameObject target)
		{
			target.layer = LayerMask.NameToLayer("BuilderModel");

			// An object that already carries a SelectableObject reuses it instead of getting a
			// second one.
			var selectableObject = target.TryGetComponent(out SelectableObject copied) ? copied : target.AddComponent<SelectableObject>();
			selectableObject.OnSelected += (selectable) =>
			{
				if (hoverOnGizmo)
					return;
				SelectObject(selectable);
			};
		}

		public void SelectObject(SelectableObject target)
		{
			// The previous selection goes back to the normal layer first, so only one object is on
			// the selected layer at a time.
			if (SelectedObject != null)
				SelectedObject.gameObject.layer = LayerMask.NameToLayer("BuilderModel");

			SelectedObject = target;
			SelectedObject.gameObject.layer = LayerMask.NameToLayer("BuilderSelectedModel");

			// Setting the toggle raises OnGizmoTypeChanged only when its value changes; the
			// explicit ShowGizmo call below rebuilds the gizmo even if Movement was already on.
			GizmoSelection.MovementGizmoToggle.isOn = true;
			GizmoTransform.gameObject.SetActive(true);
			ShowGizmo();
			FillTransformPanel();
		}

		public void DeselectObject()
		{
			if (SelectedObject == null)
				return;

			hoverOnGizmo = false;
			GizmoTransform.gameObject.SetActive(false);
			SelectedObject.gameObject.layer = LayerMask.NameToLayer("BuilderModel");
			SelectedObject = null;
			ShowGizmo();
		}

		public void DragObject(GameObject target)
		{
			// Selects the object, moves the XZ handle under the cursor and simulates a press on
			// it, so the handle behaves as grabbed until the left button is released.
			SelectObject(target.GetComponent<SelectableObject>());

			XZAxis.ChangePositionToCursor(target);
			XZAxis.GetComponent<MouseHover>().SimulatedPointerDown();
			MovementGizmo.SetTarget(target);
			RefreshGizmo();
		}

		public void Delete()
		{
			if (SelectedObject == null)
				return;

			// Reset here because the gizmo that would have cleared it is removed.
			hoverOnGizmo = false;
			GizmoTransform.gameObject.SetActive(false);
			// Destroy completes at the end of the frame; the reference is cleared now so that
			// ShowGizmo only removes the gizmo.
			Destroy(SelectedObject.gameObject);
			SelectedObject = null;
			ShowGizmo();
		}

		public void ResetTargetTransform()
		{
			if (SelectedObject == null)
				return;

			// Returns the object to the editing block's position with unit scale and no rotation,
			// then rebuilds the gizmo around it.
			SelectedObject.transform.position = builderData.EditingBlockDetail.transform.position;
			SelectedObject.transform.localScale = Vector3.one;
			SelectedObject.transform.rotation = Quaternion.Euler(Vector3.zero);
			ShowGizmo();
		}

		public void FillTransformPanel()
		{
			if (SelectedObject == null)
				return;

			GizmoTransform.XPosition.text = SelectedObject.transform.position.x.ToString("0");
			GizmoTransform.YPosition.text = SelectedObject.transform.position.y.ToString("0");
			GizmoTransform.ZPosition.text = SelectedObject.transform.position.z.ToString("0");

			// eulerAngles are in the range 0 to 360, so a rotation of -90 shows as 270.
			GizmoTransform.XRotation.text = SelectedObject.transform.rotation.eulerAngles.x.ToString("0");
			GizmoTransform.YRotation.text = SelectedObject.transform.rotation.eulerAngles.y.ToString("0");
			GizmoTransform.ZRotation.text = SelectedObject.transform.rotation.eulerAngles.z.ToString("0");

			// Scale keeps one decimal, so 1.26 shows as 1.3, while position and rotation round to
			// whole numbers.
			GizmoTransform.XScale.text = SelectedObject.transform.localScale.x.ToString("0.0");
			GizmoTransform.YScale.text = SelectedObject.transform.localScale.y.ToString("0.0");
			GizmoTransform.ZScale.text = SelectedObject.transform.localScale.z.ToString("0.0");
		}

		public void RefreshGizmo()
		{
			// Requires that ShowGizmo has already created a gizmo.
			lastGizmo.ObjectTransformGizmo.RefreshPositionAndRotation();
		}

		private void ShowGizmo()
		{
			// Teardown unhooks the hover handlers, disables the gizmo, removes it from the engine
			// and cancels the engine's pending Invoke calls; it is skipped if the engine singleton
			// is null.
			if (lastGizmo != null && MonoSingleton<RTGizmosEngine>.Get != null)
			{
				lastGizmo.PostHoverEnter -= GizmoPostHoverEnter;
				lastGizmo.PostHoverExit -= GizmoPostHoverExit;
				lastGizmo.SetEnabled(false);
				MonoSingleton<RTGizmosEngine>.Get.RemoveGizmo(lastGizmo);
				MonoSingleton<RTGizmosEngine>.Get.CancelInvoke();
			}
			if (SelectedObject == null)
				return;

			// Only the Movement, Rotation and Scale types create a gizmo here.
			switch (GizmoSelection.CurrentActiveGizmo)
			{
				case GizmoTypes.Movement:
					lastGizmo = AdvancedModeHandler.CreateGizmoForObject(AdvanceModeActionType.Move, SelectedObject.gameObject).Gizmo;
					break;
				case GizmoTypes.Rotation:
					lastGizmo = AdvancedModeHandler.CreateGizmoForObject(AdvanceModeActionType.Rotate, SelectedObject.gameObject).Gizmo;
					break;
				case GizmoTypes.Scale:
					lastGizmo = AdvancedModeHandler.CreateGizmoForObject(AdvanceModeActionType.Scale, SelectedObject.gameObject).Gizmo;
					break;
			}

			lastGizmo.PostHoverEnter += GizmoPostHoverEnter;
			lastGizmo.PostHoverExit += GizmoPostHoverExit;
		}

		private void GizmoPostHoverEnter(RTG.Gizmo gizmo, int handleId)
		{
			hoverOnGizmo = true;
		}

		private void GizmoPostHoverExit(RTG.Gizmo gizmo, int handleId)
		{
			hoverOnGizmo = false;
		}
	}
}
