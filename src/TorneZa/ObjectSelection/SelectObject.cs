/*
 * Turns left clicks on the BuilderModel layer into one selected BuildableObject, then handles what
 * happens to it through shared scriptable variables and events. Update drops the selection on a
 * new mouse press, WASD or arrow key press, or scroll outside the UI, unless a gizmo is active. On
 * a left click it raycasts and selects the BuildableObject that owns the hit collider. Selecting
 * publishes the hit point as the context menu position and sets isObjectSelected; deselecting
 * writes (-1,-1,-1) there and clears the flag. Context-menu events delete the object, send it back
 * into placement, or open an advanced-mode gizmo whose starting transform is saved so cancel can
 * restore it.
 */
using TorneZa.Advanced;
using TorneZa.Data;
using TorneZa.Objects;

using RTG;

using ScriptableObjects;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace TorneZa.ObjectSelection
{
    public class SelectObject : MonoBehaviour
    {
        [SerializeField] private BoolVariable isCurrentlyBuilding;
        [SerializeField] private Vector3Variable placeToSpawnContextMenu;
        [SerializeField] private BoolVariable isObjectSelected;
        [SerializeField] private OutlineManager outlineManager;
        [SerializeField] private ActionEvent onDeleteClicked;
        [SerializeField] private ActionEvent onPlaceAgainClicked;
        [SerializeField] private ObjectsInScene objectsInScene;
        [SerializeField] private BuildableObjectEvent placeObjectEvent;
        [SerializeField] private BoolVariable isPlacingExistingObject;
        [SerializeField] private AdvanceModeActionTypeEvent onAdvancedAction;
        [SerializeField] private BoolVariable isAdvancedModeActive;
        [SerializeField] private ActionEvent onAdvancedModeConfirmClicked;
        [SerializeField] private ActionEvent onAdvancedModeCancelClicked;

        private int buildableObjectLayer;
        private Camera mainCamera;
        private BuildableObject selectedObject;
        private Gizmo currentGizmo;

        private Vector3 beforeAdvancedModePosition;
        private Quaternion beforeAdvancedModeRotation;
        private Vector3 beforeAdvancedModeScale;

        /// <summary>
        /// Only the frame a button goes down counts; holding a button does not.
        /// </summary>
        private bool IsAnyMouseButtonDown => Mouse.current.leftButton.wasPressedThisFrame ||
                                             Mouse.current.middleButton.wasPressedThisFrame ||
                                             Mouse.current.rightButton.wasPressedThisFrame;

        /// <summary>
        /// Keyboard.current is null when no keyboard device exists, so it is checked before any key
        /// is read.
        /// </summary>
        private bool IsMovingWithKeyboard => Keyboard.current != null &&
                                            (Keyboard.current.wKey.wasPressedThisFrame ||
                                             Keyboard.current.aKey.wasPressedThisFrame ||
                                             Keyboard.current.sKey.wasPressedThisFrame ||
                                             Keyboard.current.dKey.wasPressedThisFrame ||
                                             Keyboard.current.upArrowKey.wasPressedThisFrame ||
                                             Keyboard.current.downArrowKey.wasPressedThisFrame ||
                                             Keyboard.current.rightArrowKey.wasPressedThisFrame ||
                                             Keyboard.current.leftArrowKey.wasPressedThisFrame);

        /// <summary>
        /// Any nonzero vertical scroll counts, in either direction.
        /// </summary>
        private bool IsMouseScrolling => Mouse.current.scroll.ReadValue().y != 0;

        private bool IsMouseOverUI => EventSystem.current.IsPointerOverGameObject();
        /// <summary>
        /// (-1,-1,-1) is written to placeToSpawnContextMenu whenever the menu should go away: in
        /// Deselect and when advanced mode starts.
        /// </summary>
        private Vector3 DestroyContextMenuPosition => Vector3.one * -1f;

        /// <summary>
        /// Advanced mode is tracked by whether a gizmo exists, not by the isAdvancedModeActive
        /// variable. Both are set in OnAdvancedAction and cleared together on confirm or cancel.
        /// </summary>
        private bool IsAdvancedModeActive => currentGizmo != null;

        private void Awake()
        {
            mainCamera = Camera.main;
            // Update's raycast only hits colliders on this layer.
            buildableObjectLayer = LayerMask.GetMask("BuilderModel");
        }

        private void Update()
        {
            // While an object is selected, a press, key move or scroll outside the UI drops the
            // selection. A live gizmo blocks this so it keeps its target.
            if (selectedObject && !IsMouseOverUI)
            {
                if (IsAnyMouseButtonDown || IsMovingWithKeyboard || IsMouseScrolling)
                {
                    if (!IsAdvancedModeActive)
                    {
                        Deselect();
                    }
                }
            }

            // Over the UI, nothing below runs, so UI clicks never select or deselect through the
            // raycast.
            if (IsMouseOverUI)
            {
                return;
            }

            if (Mouse.current.leftButton.wasPressedThisFrame)
            {
                // isCurrentlyBuilding is also set true during advanced mode. While it is true,
                // clicks neither select nor deselect here.
                if (isCurrentlyBuilding.Value)
                {
                    return;
                }

                if (selectedObject)
                {
                    Deselect();
                }

                var ray = mainCamera.ScreenPointToRay(Mouse.current.position.ReadValue());
                Debug.DrawRay(ray.origin, ray.direction * 10, Color.red);
                
                if (Physics.Raycast(ray, out var hit, Mathf.Infinity, buildableObjectLayer))
                {
                    // The collider may sit on a child mesh, so the component is searched for on
                    // the hit object and its parents. Hits without one are ignored.
                    var buildableObject = hit.transform.GetComponentInParent<BuildableObject>();
                    if (buildableObject)
                    {
                        Select(buildableObject, hit.point);
                    }
                }
            }
        }

        /// <summary>
        /// Does not deselect an earlier selection; Update deselects before calling it. The world
        /// hit point becomes the context menu spawn position.
        /// </summary>
        public void Select(BuildableObject buildableObject, Vector3 hitPoint)
        {
            buildableObject.SelectObject();
            selectedObject = buildableObject;
            placeToSpawnContextMenu.SetValue(hitPoint);
            isObjectSelected.SetValue(true);
        }

        /// <summary>
        /// Needs a current selection, since selectedObject is used directly. Each caller checks for
        /// a selection or an active gizmo first.
        /// </summary>
        private void Deselect()
        {
            selectedObject.DeselectObject();
            placeToSpawnContextMenu.SetValue(DestroyContextMenuPosition);
            selectedObject = null;
            isObjectSelected.SetValue(false);
        }

        /// <summary>
        /// Handlers are attached only while enabled and removed in OnDisable, so a disabled
        /// component ignores menu and advanced-mode events.
        /// </summary>
        private void OnEnable()
        {
            onDeleteClicked.OnEventRaised += OnDeleteClicked;
            onPlaceAgainClicked.OnEventRaised += OnPlaceAgainClicked;
            onAdvancedAction.OnEventRaised += OnAdvancedAction;
            onAdvancedModeConfirmClicked.OnEventRaised += PlaceAdvancedObject;
            onAdvancedModeCancelClicked.OnEventRaised += OnAdvancedModeCancelClicked;
        }

        private void OnDisable()
        {
            onDeleteClicked.OnEventRaised -= OnDeleteClicked;
            onPlaceAgainClicked.OnEventRaised -= OnPlaceAgainClicked;
            onAdvancedAction.OnEventRaised -= OnAdvancedAction;
            onAdvancedModeConfirmClicked.OnEventRaised -= PlaceAdvancedObject;
            onAdvancedModeCancelClicked.OnEventRaised -= OnAdvancedModeCancelClicked;
        }

        private void OnDeleteClicked()
        {
            if (selectedObject)
            {
                // A local copy is kept because Deselect nulls selectedObject. The object leaves
                // objectsInScene before Destroy, which takes effect at end of frame.
                var objectToDelete = selectedObject;
                Deselect();
                objectsInScene.Remove(objectToDelete);
                Destroy(objectToDelete.gameObject);
            }
        }

        private void OnPlaceAgainClicked()
        {
            if (selectedObject)
            {
                // Colliders are restored and isPlacingExistingObject is set before
                // placeObjectEvent is raised, so event handlers already see both.
                BuildableObject objectToReposition = selectedObject;
                Deselect();
                objectToReposition.RestoreOriginalColliders();
                isPlacingExistingObject.SetValue(true);
                placeObjectEvent.Raise(objectToReposition);
            }
        }

        private void OnAdvancedAction(AdvanceModeActionType actionType)
        {
            // A second action while a gizmo exists is ignored, so only one gizmo lives at a time.
            if (IsAdvancedModeActive)
            {
                return;
            }

            // With isCurrentlyBuilding true, clicks in Update no longer select. The context menu
            // position is moved to (-1,-1,-1).
            isAdvancedModeActive.SetValue(true);
            isCurrentlyBuilding.SetValue(true);
            placeToSpawnContextMenu.SetValue(DestroyContextMenuPosition);

            // The gizmo targets the selected object's GameObject. Its kind comes from actionType.
            currentGizmo = AdvancedModeHandler
                .CreateGizmoForObject(actionType, selectedObject.gameObject).Gizmo;

            // Snapshot is taken once at the start. For example, an object dragged from (0,0,0) to
            // (2,0,0) returns to (0,0,0) on cancel.
            beforeAdvancedModePosition = selectedObject.transform.position;
            beforeAdvancedModeRotation = selectedObject.transform.rotation;
            beforeAdvancedModeScale = selectedObject.transform.localScale;
        }

        private void PlaceAdvancedObject()
        {
            if (!IsAdvancedModeActive)
            {
                return;
            }

            isAdvancedModeActive.SetValue(false);
            isCurrentlyBuilding.SetValue(false);

            // Confirm keeps whatever transform the gizmo left. The gizmo is removed and
            // currentGizmo cleared before Deselect, so IsAdvancedModeActive is already false.
            MonoSingleton<RTGizmosEngine>.Get.RemoveGizmo(currentGizmo);
            currentGizmo = null;

            Deselect();
        }

        private void OnAdvancedModeCancelClicked()
        {
            if (!IsAdvancedModeActive)
            {
                return;
            }

            isAdvancedModeActive.SetValue(false);
            isCurrentlyBuilding.SetValue(false);

            MonoSingleton<RTGizmosEngine>.Get.RemoveGizmo(currentGizmo);
            currentGizmo = null;

            // Restores the position, rotation and local scale saved in OnAdvancedAction, then
            // deselects.
            selectedObject.transform.position = beforeAdvancedModePosition;
            selectedObject.transform.rotation = beforeAdvancedModeRotation;
            selectedObject.transform.localScale = beforeAdvancedModeScale;

            Deselect();
        }
    }
}
