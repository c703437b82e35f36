/*
 * Moves a selected buildable object under the mouse each frame and places it when the mouse button
 * is released. OnNewObjectSelected takes the object from an event. Update then casts a ray from
 * the cursor onto BuildSurface colliders, positions the object, and applies snapping, wall
 * alignment, scroll rotation or Ctrl+scroll scaling. Finally it tints the object invalid or
 * restores its materials. PlaceObject repeats the tint's three validity checks before releasing
 * the object. OnCancelClicked either puts a moved existing object back or removes and destroys a
 * new one, and shared BoolVariable assets carry the building flag out and the collision and
 * snapping switches in.
 */
using TorneZa.Data;
using TorneZa.Objects;
using ScriptableObjects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace TorneZa
{
    public class DragAndDrop : MonoBehaviour
    {
        /// <summary>
        /// Largest snap distance that still pulls the object onto its snap target; beyond it the
        /// object simply follows the cursor.
        /// </summary>
        [SerializeField] private float snapDisengageDistance = 0.5f;
        /// <summary>
        /// Degrees of yaw added for each frame in which the scroll passes scrollThreshold; with 45,
        /// eight such steps turn the object a full circle.
        /// </summary>
        [SerializeField] private float rotationAngle = 45f;
        /// <summary>
        /// Smallest absolute vertical scroll value that counts as a step, shared by rotation and
        /// scaling.
        /// </summary>
        [SerializeField] private float scrollThreshold = 0.1f;
        
        [SerializeField] private BuildableObjectEvent onNewObjectSelected;
        
        [SerializeField] private BoolVariable isBuilding;
        [SerializeField] private BoolVariable isCollisionEnabledVariable;
        [SerializeField] private BoolVariable isSnappingEnabledVariable;
        
        [SerializeField] private ActionEvent onCancelClicked;
        
        [SerializeField] private BoolVariable isPlacingExistingObject;
        [SerializeField] private ObjectsInScene objectsInScene;
        
        private Camera mainCamera;
        /// <summary>
        /// Preallocated buffer for RaycastNonAlloc; any hits beyond its 15 slots are dropped.
        /// </summary>
        private readonly RaycastHit[] raycastHits = new RaycastHit[15];
        
        private Vector3 mousePosition;
        private Vector3 mouseHitNormal;
        private BuildableObject spawnedObject;
        /// <summary>
        /// Mask for the BuildSurface layer, set in Awake, so the cursor ray ignores every other
        /// layer.
        /// </summary>
        private int layerMask;
        
        /// <summary>
        /// Written by UpdateMousePosition; on a frame where the ray hits nothing it keeps its
        /// previous value.
        /// </summary>
        private bool isMouseOverValidBuildSurface;
        private bool isCollisionEnabled;
        private bool isSnappingEnabled;
        
        /// <summary>
        /// False when no keyboard is connected, so scrolling then always rotates and never scales.
        /// </summary>
        private bool IsPressingCtrl => Keyboard.current != null && (Keyboard.current.leftCtrlKey.isPressed || Keyboard.current.rightCtrlKey.isPressed);

        /// <summary>
        /// Transform snapshot of an existing object, taken when it is picked up and used by
        /// OnCancelClicked to put it back.
        /// </summary>
        private Vector3 existingObjectPosition;
        private Vector3 existingObjectRotation;
        private Vector3 existingObjectScale;
        
        private void Awake()
        {
            // Cached once; every cursor ray is cast from this camera.
            mainCamera = Camera.main;
            layerMask = LayerMask.GetMask("BuildSurface");
        }
        
        private void OnEnable()
        {
            onNewObjectSelected.OnEventRaised += OnNewObjectSelected;
            onCancelClicked.OnEventRaised += OnCancelClicked;
            // Current values are copied in first so the local flags are correct before any change
            // is reported.
            UpdateCollisionState(isCollisionEnabledVariable.Value);
            UpdateSnappingState(isSnappingEnabledVariable.Value);
            
            isCollisionEnabledVariable.OnValueChanged += UpdateCollisionState;
            isSnappingEnabledVariable.OnValueChanged += UpdateSnappingState;
        }
        
        private void OnDisable()
        {
            // Mirrors OnEnable so a disabled component no longer reacts to the shared events.
            onNewObjectSelected.OnEventRaised -= OnNewObjectSelected;
            onCancelClicked.OnEventRaised -= OnCancelClicked;
            isCollisionEnabledVariable.OnValueChanged -= UpdateCollisionState;
            isSnappingEnabledVariable.OnValueChanged -= UpdateSnappingState;
        }

        
        private void Update()
        {
            // Nothing is carried until OnNewObjectSelected sets spawnedObject, and PlaceObject
            // clears it again.
            if (!spawnedObject)
            {
                return;
            }
            
            UpdateMousePosition();
            
            // The position is reset to the raw cursor point every frame, so the snap offset added
            // next never accumulates across frames.
            spawnedObject.transform.position = mousePosition;
            
            // Snapping adjusts the cursor position, wall alignment then sets the rotation of wall
            // objects, and the material check runs last on the final pose.
            HandleSnapping();
            UpdateWallObjectsRotation();
            HandleRotation();
            HandleScale();
            UpdateSpawnedObjectMaterial();
            
            // Drops the object only on a left-button release that is not over a UI element, so
            // releasing on an interface button does not place it.
            if(Mouse.current.leftButton.wasReleasedThisFrame && spawnedObject && !EventSystem.current.IsPointerOverGameObject())
            {
                PlaceObject();
            }
        }
        
        private void UpdateMousePosition()
        {
            // hits is how many slots of raycastHits were filled, at most 15.
            int hits = Physics.RaycastNonAlloc(mainCamera.ScreenPointToRay(Mouse.current.position.ReadValue()), raycastHits, float.PositiveInfinity, layerMask);

            // Only the filled slots are copied, then sorted nearest first, because RaycastNonAlloc
            // does not return hits in distance order.
            RaycastHit[] newHits = new RaycastHit[hits];
            System.Array.Copy(raycastHits, newHits, hits);

            System.Array.Sort(newHits, (x, y) => x.distance.CompareTo(y.distance));
            
            for (int i = 0; i < hits; i++)
            {
                // Walks hits from nearest to farthest, skipping colliders without a BuildSurface.
                // Each BuildSurface hit moves mousePosition, so if none matches the placement
                // type, the object sits at the farthest BuildSurface hit and is marked invalid.
                if (newHits[i].collider.gameObject.TryGetComponent(out BuildSurface buildSurface))
                {
                    mousePosition = newHits[i].point;

                    // The first surface whose type matches the object's placement type wins, and
                    // its normal feeds wall alignment and the slope check.
                    if (buildSurface.SurfaceType == spawnedObject.SurfacePlacementType)
                    {
                        mousePosition = newHits[i].point;
                        mouseHitNormal = newHits[i].normal;
                        isMouseOverValidBuildSurface = IsMouseOverValidBuildSurface(newHits[i]);
                        return;
                    }
                    
                    isMouseOverValidBuildSurface = false;
                }
            }
        }
        
        private bool IsMouseOverValidBuildSurface(RaycastHit hit)
        {
            // Example: a flat floor normal (0,1,0) gives a dot of 1, which is valid for Ground; a
            // vertical wall normal (1,0,0) gives 0, which is valid for Wall. Ground therefore
            // accepts normals within about 26 degrees of straight up, and any other placement type
            // throws.
            switch (spawnedObject.SurfacePlacementType)
            {
                case BuildableObjectSurfacePlacement.Ground:
                    return Vector3.Dot(hit.normal, Vector3.up) > 0.9f;
                case BuildableObjectSurfacePlacement.Wall:
                    return  Vector3.Dot(hit.normal, Vector3.up) < 0.1f;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
        
        private void UpdateWallObjectsRotation()
        {
            if (spawnedObject.SurfacePlacementType != BuildableObjectSurfacePlacement.Wall)
            {
                return;
            }

            // Points the object's forward axis along the hit normal so it faces out of the wall;
            // scroll rotation is skipped for wall objects.
            spawnedObject.transform.rotation = Quaternion.LookRotation(mouseHitNormal, Vector3.up);
        }

        private void HandleSnapping()
        {
            if (!isSnappingEnabled)
            {
                return;
            }
            
            // Requires the object to snap to others and one of its snap points to be touching; the
            // distance and offset both come from BuildableObject.
            if (spawnedObject.IsSnappingToOtherObjects && spawnedObject.IsSnappingPointColliding)
            {
                // Example with the default 0.5: a snap distance of 0.3 pulls the object onto the
                // target, while 0.7 leaves it at the cursor, which lets the user drag it free.
                if (spawnedObject.GetSnapDistance() > snapDisengageDistance)
                {
                    return;
                }
                
                spawnedObject.transform.position += spawnedObject.GetSnapPositionOffset();
            }
        }
        
        private void HandleRotation()
        {
            // Wall objects take their rotation from the surface normal instead.
            if (spawnedObject.SurfacePlacementType == BuildableObjectSurfacePlacement.Wall)
            {
                return;
            }
            
            // Ctrl+scroll belongs to HandleScale, so one scroll never both rotates and scales.
            if (IsPressingCtrl)
            {
                return;
            }
            
            // Turns about world up in either direction once the scroll passes the threshold;
            // smaller scroll values are ignored.
            if (Mouse.current.scroll.ReadValue().y > scrollThreshold)
            {
                spawnedObject.transform.Rotate(Vector3.up, rotationAngle);
                return;
            }

            if (Mouse.current.scroll.ReadValue().y < -scrollThreshold)
            {
                spawnedObject.transform.Rotate(Vector3.up, -rotationAngle);
                return;
            }
        }
        
        private void HandleScale()
        {
            if (!IsPressingCtrl)
            {
                return;
            }
            
            if (Mouse.current.scroll.ReadValue().y > scrollThreshold)
            {
                // Uniform step of 0.1 per scroll frame: a scale of (1,1,1) becomes (1.1,1.1,1.1),
                // or (0.9,0.9,0.9) when scrolling the other way.
                spawnedObject.transform.localScale += Vector3.one * 0.1f;
                return;
            }
            
            if (Mouse.current.scroll.ReadValue().y < -scrollThreshold)
            {
                spawnedObject.transform.localScale -= Vector3.one * 0.1f;
                return;
            }
        }
        
        private void UpdateSpawnedObjectMaterial()
        {
            // Uses the same three checks, in the same order, as PlaceObject, so the tint shows
            // whether releasing would place the object. Overlap counts only while the collision
            // switch is on.
            if (spawnedObject.IsCollidingWithOtherObjects && isCollisionEnabled)
            {
                spawnedObject.SetInvalidBuildMaterial();
                return;
            }
            
            if (!isMouseOverValidBuildSurface)
            {
                spawnedObject.SetInvalidBuildMaterial();
                return;
            }
            
            if (spawnedObject.IsOutsideBoundary)
            {
                spawnedObject.SetInvalidBuildMaterial();
                return;
            }
            
            // All checks passed, so any earlier invalid tint is removed.
            spawnedObject.RestoreOriginalMaterials();
        }
        
        private void OnNewObjectSelected(BuildableObject buildableObject)
        {
            // The error is only logged; the new object still replaces the held one below.
            if (spawnedObject)
            {
                Debug.LogError("You are already building an object. Please finish building the current object before selecting a new one.");
            }
            
            // Snapshot taken only for objects already in the scene, since OnCancelClicked puts
            // those back and destroys new ones.
            if (isPlacingExistingObject.Value)
            {
                existingObjectPosition = buildableObject.transform.position;
                existingObjectRotation = buildableObject.transform.eulerAngles;
                existingObjectScale = buildableObject.transform.localScale;
            }

            spawnedObject = buildableObject;
            
            // The carried object stops blocking raycasts, and its colliders become triggers, for
            // as long as it is carried.
            spawnedObject.MakeObjectIgnoreRaycast();
            spawnedObject.MakeCollidersTrigger();
            
            // PlaceObject and the existing-object cancel path set this back to false.
            isBuilding.SetValue(true);
        }
        
        private void PlaceObject()
        {
            // Any failed check leaves the object held and still following the cursor.
            if (spawnedObject.IsCollidingWithOtherObjects && isCollisionEnabled)
            {
                return;
            }
            
            if (!isMouseOverValidBuildSurface)
            {
                return;
            }
            
            if (spawnedObject.IsOutsideBoundary)
            {
                return;
            }

            // Clearing spawnedObject after placing stops Update from moving the object.
            spawnedObject.PlaceObject();
            spawnedObject = null;
            
            isBuilding.SetValue(false);
        }
        
        private void OnCancelClicked()
        {
            if (!spawnedObject)
            {
                return;
            }

            // A moved existing object returns to the transform captured when it was picked up.
            if (isPlacingExistingObject.Value)
            {
                spawnedObject.transform.position = existingObjectPosition;
                spawnedObject.transform.eulerAngles = existingObjectRotation;
                spawnedObject.transform.localScale = existingObjectScale;
                
                // The placement checks still describe the spot the object was held at, so the
                // restored object is placed without them.
                spawnedObject.PlaceObject();
                spawnedObject = null;
                isBuilding.SetValue(false);
                return;
            }
            
            // A new object leaves the shared list before its GameObject is destroyed, so saving
            // does not include it.
            objectsInScene.Remove(spawnedObject);
            Destroy(spawnedObject.gameObject);
        }
        
        /// <summary>
        /// Local copy of isCollisionEnabledVariable, kept current through OnValueChanged.
        /// </summary>
        private void UpdateCollisionState(bool value)
        {
            isCollisionEnabled = value;
        }
        
        private void UpdateSnappingState(bool value)
        {
            isSnappingEnabled = value;
        }
    }
 }
