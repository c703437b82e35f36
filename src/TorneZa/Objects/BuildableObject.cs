/*
 * Controls one placeable object through preview and placement. Awake records each child object's
 * layer, each non-mesh collider's trigger flag and each renderer's material. The Make and Set
 * methods change these values for preview, while the Restore methods and PlaceObject write the
 * recorded values back. Trigger reports forwarded by child TriggerEventListeners fill the
 * collision and boundary lists, and child SnapPoints report matching points they touch, which
 * become pairs used to compute the move needed to line them up. Subscriptions follow OnEnable and
 * OnDisable and iterate caches that Awake has already filled.
 */
using System.Collections.Generic;
using System.Linq;
using TorneZa.Data;
using TorneZa.Utility;
using Core;
using UnityEngine;
using UnityEngine.Serialization;

namespace TorneZa.Objects
{
    public class BuildableObject : MonoBehaviour
    {
        [SerializeField] private BuildableObjectSurfacePlacement surfacePlacementType;
        /// <summary>
        /// FormerlySerializedAs lets data saved under the field name torneZaMaterials load into
        /// this field.
        /// </summary>
        [FormerlySerializedAs("torneZaMaterials")] [SerializeField] private BuildableObjectReferences buildableObjectReferences;
        [SerializeField] private Renderer[] objectsToHighlightWhenSelected;

        /// <summary>
        /// These hold the values from the last Cache call and are what the Restore methods write
        /// back. Objects, colliders or renderers added to the hierarchy afterwards are not covered.
        /// </summary>
        private readonly Dictionary<GameObject, int> originalLayers = new();
        private readonly Dictionary<Collider, bool> originalColliders = new();
        private readonly Dictionary<Renderer, Material> originalMaterials = new();

        private readonly List<TriggerEventListener> triggerEventListeners = new();
        /// <summary>
        /// Gets one entry per trigger enter, so a collider reported by two child listeners appears
        /// twice and needs two exits before IsCollidingWithOtherObjects clears.
        /// </summary>
        private readonly List<Collider> objectsCurrentlyColliding = new();
        private readonly List<Collider> boundaryObjectCurrentlyColliding = new();
        /// <summary>
        /// Maps each of our snap points to the single other snap point it is paired with; the first
        /// partner to enter is kept.
        /// </summary>
        private readonly Dictionary<SnapPoint, SnapPoint> currentSnappingPoints = new();

        private SnapPoint[] snapPoints;

        public bool IsCollidingWithOtherObjects { get; private set; }

        public bool IsSnappingToOtherObjects => currentSnappingPoints.Count > 0; 

        /// <summary>
        /// True when any of our paired snap points also touches a collider that is not a snap
        /// point.
        /// </summary>
        public bool IsSnappingPointColliding => currentSnappingPoints.Any(pair => pair.Key.IsCollidingWithSomethingOtherThanSnapPoint);

        /// <summary>
        /// True while any collider carrying BoundaryObject is inside our triggers.
        /// </summary>
        public bool IsOutsideBoundary => boundaryObjectCurrentlyColliding.Count > 0;

        public BuildableObjectSurfacePlacement SurfacePlacementType => surfacePlacementType;

        public Renderer[] ObjectsToHighlightWhenSelected => objectsToHighlightWhenSelected;

        /// <summary>
        /// The layer is looked up by name on every access.
        /// </summary>
        private int SelectedObjectLayer => LayerMask.NameToLayer("BuilderSelectedModel");

        #region Transform Properties

        /// <summary>
        /// Position and rotation are world-space values, while scale is local.
        /// </summary>
        public Belvevik.DTO.Vector3 Position => transform.position.ToDTOVector3();

        public Belvevik.DTO.Vector3 Rotation => transform.eulerAngles.ToDTOVector3();

        public Belvevik.DTO.Vector3 Scale => transform.localScale.ToDTOVector3();

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Awake runs before OnEnable, so snapPoints and triggerEventListeners are filled before
        /// the subscribe methods loop over them.
        /// </summary>
        private void Awake()
        {
            CacheOriginalLayers();
            CacheOriginalColliders();
            CacheOriginalMaterials();
            CacheTriggerEventListeners();
            CacheSnapPoints();
        }

        private void OnEnable()
        {
            SubscribeTriggerEvents();
            SubscribeSnapPointEvents();
        }

        private void OnDisable()
        {
            UnsubscribeTriggerEvents();
            UnsubscribeSnapPointEvents();
        }
        #endregion

        #region Layer Management Methods

        /// <summary>
        /// Ends the preview. Layers, trigger flags and materials return to their recorded values,
        /// then the snap point objects of every current pair, ours and the other object's, are
        /// deactivated, which stops their trigger callbacks.
        /// </summary>
        public void PlaceObject()
        {
            RestoreOriginalLayers();
            RestoreOriginalColliders();
            RestoreOriginalMaterials();
            DisableCurrentSnappingPoints();
        }

        /// <summary>
        /// Clearing first matters because CacheOriginalLayersRecursively uses Dictionary.Add, which
        /// throws on an object already recorded.
        /// </summary>
        public void CacheOriginalLayers()
        {
            originalLayers.Clear();
            CacheOriginalLayersRecursively(gameObject);
        }

        /// <summary>
        /// Puts this object and every descendant on the built-in Ignore Raycast layer;
        /// RestoreOriginalLayers undoes this.
        /// </summary>
        public void MakeObjectIgnoreRaycast()
        {
            SetLayerRecursively(gameObject, LayerMask.NameToLayer("Ignore Raycast"));
        }

        public void RestoreOriginalLayers()
        {
            foreach (var entry in originalLayers)
            {
                entry.Key.layer = entry.Value;
            }
        }

        /// <summary>
        /// Depth-first walk over the whole child hierarchy, including inactive children, since
        /// enumerating a Transform lists all of them. The null check stops at a destroyed object.
        /// </summary>
        private void CacheOriginalLayersRecursively(GameObject obj)
        {
            if (!obj)
            {
                return;
            }

            originalLayers.Add(obj, obj.layer);

            foreach (Transform child in obj.transform)
            {
                CacheOriginalLayersRecursively(child.gameObject);
            }
        }

        private void SetLayerRecursively(GameObject obj, int newLayer)
        {
            if (!obj)
            {
                return;
            }

            obj.layer = newLayer;

            foreach (Transform child in obj.transform)
            {
                SetLayerRecursively(child.gameObject, newLayer);
            }
        }

        #endregion

        #region Collider Management Methods

        /// <summary>
        /// GetComponentsInChildren without includeInactive skips listeners on inactive objects and
        /// includes this object itself.
        /// </summary>
        private void CacheTriggerEventListeners()
        {
            triggerEventListeners.Clear();
            TriggerEventListener[] listeners = GetComponentsInChildren<TriggerEventListener>();
            triggerEventListeners.AddRange(listeners);
        }

        public void CacheOriginalColliders()
        {
            originalColliders.Clear();

            // MeshColliders are left out, so MakeCollidersTrigger and RestoreOriginalColliders
            // never change them.
            Collider[] colliders = GetComponentsInChildren<Collider>()
                .Where(x => x is not MeshCollider)
                .ToArray();
            
            foreach (var collider in colliders)
            {
                originalColliders.Add(collider, collider.isTrigger);
            }
        }

        /// <summary>
        /// With every cached collider set as a trigger, overlaps raise trigger events instead of
        /// physical contacts; RestoreOriginalColliders sets the recorded flags back.
        /// </summary>
        public void MakeCollidersTrigger()
        {
            foreach (var entry in originalColliders)
            {
                entry.Key.isTrigger = true;
            }
        }

        public void RestoreOriginalColliders()
        {
            foreach (var entry in originalColliders)
            {
                entry.Key.isTrigger = entry.Value;
            }
        }

        private void SubscribeTriggerEvents()
        {
            // Subscribe to all trigger event listeners.
            foreach (TriggerEventListener listener in triggerEventListeners)
            {
                listener.OnTriggerEnterEvent += OnTriggerEnter;
                listener.OnTriggerExitEvent += OnTriggerExit;
            }
        }

        private void UnsubscribeTriggerEvents()
        {
            // Unsubscribe to all trigger event listeners.
            foreach (TriggerEventListener listener in triggerEventListeners)
            {
                listener.OnTriggerEnterEvent -= OnTriggerEnter;
                listener.OnTriggerExitEvent -= OnTriggerExit;
            }
        }

        /// <summary>
        /// Build surfaces and snap points never count as obstacles. Boundary colliders go to their
        /// own list and leave IsCollidingWithOtherObjects untouched, while any other collider sets
        /// it.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag("BuildSurface") || other.gameObject.CompareTag("SnapPoint"))
            {
                return;
            }
            
            // Boundary objects should not interfere with Is Colliding With Other Objects, but we need to track them.
            if (other.TryGetComponent(out BoundaryObject _))
            {
                boundaryObjectCurrentlyColliding.Add(other);
                return;
            }

            objectsCurrentlyColliding.Add(other);
            IsCollidingWithOtherObjects = true;
        }

        /// <summary>
        /// Removal from objectsCurrentlyColliding comes first and does nothing for boundary
        /// colliders, which were never added; the flag is then recomputed from what remains.
        /// Example: enters by A, A and B followed by exits of A and B leave one A, so the flag
        /// stays true.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            if (other.gameObject.CompareTag("BuildSurface") || other.gameObject.CompareTag("SnapPoint"))
            {
                return;
            }
            
            objectsCurrentlyColliding.Remove(other);
            IsCollidingWithOtherObjects = objectsCurrentlyColliding.Count > 0;
            
            // Boundary objects should not interfere with Is Colliding With Other Objects, but we need to track them.
            if (other.TryGetComponent(out BoundaryObject _))
            {
                boundaryObjectCurrentlyColliding.Remove(other);
            }
        }
        #endregion

        #region Material Management Methods

        /// <summary>
        /// Records one material per renderer on this object and its children; SetMaterial later
        /// writes a single material onto all of them.
        /// </summary>
        public void CacheOriginalMaterials()
        {
            originalMaterials.Clear();
            
            Renderer[] objectRenderers = GetComponentsInChildren<Renderer>();

            foreach (Renderer renderer in objectRenderers)
            {
                originalMaterials.Add(renderer, renderer.material);
            }
        }

        /// <summary>
        /// Only renderers recorded by CacheOriginalMaterials change, and each receives the same
        /// material.
        /// </summary>
        public void SetMaterial(Material material)
        {
            foreach (var entry in originalMaterials)
            {
                entry.Key.material = material;
            }
        }

        public void RestoreOriginalMaterials()
        {
            foreach (var entry in originalMaterials)
            {
                entry.Key.material = entry.Value;
            }
        }
        
        /// <summary>
        /// Requires buildableObjectReferences to be assigned, either in the Inspector or through
        /// SetBuildableObjectReferences.
        /// </summary>
        public void SetValidBuildMaterial() => SetMaterial(buildableObjectReferences.ValidBuildMaterial);
        
        public void SetInvalidBuildMaterial() => SetMaterial(buildableObjectReferences.InvalidBuildMaterial);

        #endregion

        #region Snap Point

        private void SubscribeSnapPointEvents()
        {
            // Subscribe to all snap points.
            foreach (SnapPoint snapPoint in snapPoints)
            {
                snapPoint.OnSnapPointEnter += OnSnapPointEnter;
                snapPoint.OnSnapPointExit += OnSnapPointExit;
            }
        }

        private void UnsubscribeSnapPointEvents()
        {
            // Unsubscribe to all snap points.
            foreach (SnapPoint snapPoint in snapPoints)
            {
                snapPoint.OnSnapPointEnter -= OnSnapPointEnter;
                snapPoint.OnSnapPointExit -= OnSnapPointExit;
            }
        }

        /// <summary>
        /// A partner under the same parent as our snap point is ignored, which rules out pairing
        /// sibling snap points. Only the first partner for each of our snap points is kept.
        /// </summary>
        private void OnSnapPointEnter(SnapPoint ourSnapPoint, SnapPoint otherSnapPoint)
        {
            if (otherSnapPoint.transform.parent == ourSnapPoint.transform.parent)
            {
                Debug.Log("Snap points belong to the same parent.");
                return;
            }

            if (currentSnappingPoints.ContainsKey(ourSnapPoint))
            {
                Debug.Log("Our snap point is already in the current snapping points.");
                return;
            }
            
            currentSnappingPoints.Add(ourSnapPoint, otherSnapPoint);
        }

        /// <summary>
        /// The pair is dropped only when the leaving partner is the recorded one. Example: A pairs
        /// with B, then C also touches A; C leaving keeps A paired with B, and only B leaving
        /// removes the pair.
        /// </summary>
        private void OnSnapPointExit(SnapPoint ourSnapPoint, SnapPoint otherSnapPoint)
        {
            if (otherSnapPoint.transform.parent == ourSnapPoint.transform.parent)
            {
                return;
            }

            if (!currentSnappingPoints.ContainsKey(ourSnapPoint) ||
                currentSnappingPoints[ourSnapPoint] != otherSnapPoint)
            {
                return;
            }
            
            currentSnappingPoints.Remove(ourSnapPoint);
        }

        /// <summary>
        /// Moving the whole object by this vector puts our snap point onto the other one, because
        /// the child snap point moves with it. Example: ours at (1,0,0) and the other at (1.5,0,0)
        /// give (0.5,0,0).
        /// </summary>
        private Vector3 GetSnapPositionOffset(SnapPoint ourSnapPoint, SnapPoint otherSnapPoint)
        {
            // Get the offset of our snap point from the other snap point
            return otherSnapPoint.transform.position - ourSnapPoint.transform.position;
        }

        /// <summary>
        /// Picks the pair with the shortest distance; the strict comparison keeps the first pair
        /// found on a tie. With no pairs, both results are null.
        /// </summary>
        private (SnapPoint, SnapPoint) GetClosestSnapPoints()
        {
            SnapPoint closestOurSnapPoint = null;
            SnapPoint closestOtherSnapPoint = null;
            float closestDistance = float.MaxValue;

            foreach (var pair in currentSnappingPoints)
            {
                float distance = Vector3.Distance(pair.Key.transform.position, pair.Value.transform.position);

                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestOurSnapPoint = pair.Key;
                    closestOtherSnapPoint = pair.Value;
                }
            }

            return (closestOurSnapPoint, closestOtherSnapPoint);
        }

        /// <summary>
        /// Expects at least one pair, meaning IsSnappingToOtherObjects is true; with none, the null
        /// points from GetClosestSnapPoints cannot be read.
        /// </summary>
        public Vector3 GetSnapPositionOffset()
        {
            // Gets the closest snap point and find out how far you have to move.
            var (closestOurSnapPoint, closestOtherSnapPoint) = GetClosestSnapPoints();

            return GetSnapPositionOffset(closestOurSnapPoint, closestOtherSnapPoint);
        }
        
        /// <summary>
        /// Returns the length of the offset given by GetSnapPositionOffset and has the same need
        /// for at least one pair.
        /// </summary>
        public float GetSnapDistance()
        {
            // Gets the closest snap point and find out how far you have to move.
            var (closestOurSnapPoint, closestOtherSnapPoint) = GetClosestSnapPoints();
            
            return Vector3.Distance(closestOurSnapPoint.transform.position, closestOtherSnapPoint.transform.position);
        }

        /// <summary>
        /// Taken once in Awake, so snap points added later, or inactive at that moment, are never
        /// subscribed.
        /// </summary>
        private void CacheSnapPoints()
        {
            snapPoints = GetComponentsInChildren<SnapPoint>();
        }

        private void DisableCurrentSnappingPoints()
        {
            foreach (var pair in currentSnappingPoints)
            {
                pair.Key.gameObject.SetActive(false);
                pair.Value.gameObject.SetActive(false);
            }
        }
        #endregion

        /// <summary>
        /// Because this is an assignment expression, the method also returns the references just
        /// set.
        /// </summary>
        public BuildableObjectReferences SetBuildableObjectReferences(BuildableObjectReferences buildableObjectReferences) => this.buildableObjectReferences = buildableObjectReferences;

        /// <summary>
        /// Replaces the serialized array with every Renderer on this object and its children.
        /// </summary>
        public void GetObjectsToHighlightWhenSelected()
        {
            // Has to be Renderer, otherwise selected does not appear on UI images.
            objectsToHighlightWhenSelected = GetComponentsInChildren<Renderer>();
        }

        /// <summary>
        /// Moves only the highlight renderers' objects onto the BuilderSelectedModel layer.
        /// </summary>
        public void SelectObject()
        {
            objectsToHighlightWhenSelected.Foreach(obj => obj.gameObject.layer = SelectedObjectLayer);
        }
        
        /// <summary>
        /// Restores every recorded layer, so it also undoes MakeObjectIgnoreRaycast, not only the
        /// selection.
        /// </summary>
        public void DeselectObject()
        {
            RestoreOriginalLayers();
        }

    }
}
