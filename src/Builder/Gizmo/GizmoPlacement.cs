/*
 * Keeps a gizmo object on a target GameObject and resizes it with camera distance and screen
 * aspect. It hides itself when it has no target or when the target is destroyed. It also gives
 * helpers that snap positions to a grid, clamp them to the block collider and test the target for
 * overlaps. BlockCollider is read through the GizmoManager in a parent object, so this component
 * must sit under one.
 */
using Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Builder.Gizmo
{
	public class GizmoPlacement : MonoBehaviour
	{
		public GameObject Target => target;
		public Collider TargetCollider;
		public Camera GizmoCamera;
		public Material RedMaterial;

		private GameObject target;
		private GizmoManager gizmoManager;
		private Dictionary<Collider, int> outOfBorderObjects;

		public BoxCollider BlockCollider
		{
			get
			{
				return gizmoManager.BuilderCameraMovment.BlockBound;
			}
		}

		private void Awake()
		{
			gizmoManager = GetComponentInParent<GizmoManager>();
			outOfBorderObjects = new Dictionary<Collider, int>();
		}

		private void Update()
		{
			// A destroyed target compares equal to null in Unity, so the gizmo deactivates and
			// stays off until SetTarget turns it on again.
			if (target == null)
			{
				gameObject.SetActive(false);
				return;
			}

			// For example, 20 units away on a 16:9 screen the scale is 1.78 × 20 / 10 = 3.56.
			var distanceFromCameraToGizmo = (GizmoCamera.transform.position - gameObject.transform.position).magnitude;
			var screenAspectRatio = (float)Screen.width / Screen.height;
			// Gizmo scale grows with distance so it keeps roughly the same size on screen, and with
			// the aspect ratio, so 1920 by 1080 gives 1.78.
			gameObject.transform.localScale = Vector3.one * screenAspectRatio * distanceFromCameraToGizmo / 10;
		}

		/// <summary>
		/// Passing null clears the target and hides the gizmo; otherwise the gizmo moves onto the
		/// new target, is shown, and caches its Collider.
		/// </summary>
		public void SetTarget(GameObject target)
		{
			if (this.target != null)
			{
				RemoveOutline(this.target);
			}

			this.target = target;

			if (this.target != null)
			{
				AddOutline(this.target);
			}

			FixGizmoPosition();
			TargetCollider = this.target?.GetComponent<Collider>();

			if (this.target != null)
			{
				FixGizmoPosition();
				gameObject.SetActive(true);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}

		private void AddOutline(GameObject go, int layer = 0)
		{
		}

		private void RemoveOutline(GameObject go, int layer = 0)
		{
		}

		public void FixGizmoPosition()
		{
			if (Target != null)
			{
				gameObject.transform.position = Target.transform.position;
			}
		}

		public void FixGizmoRotation()
		{
			// Rotation is copied only while the gizmo is active in the hierarchy.
			if (gameObject.activeInHierarchy && Target != null)
			{
				transform.rotation = Target.transform.rotation;
			}
		}

		/// <summary>
		/// X and Z snap to steps of 0.25 and Y to steps of 0.1, with halves rounded away from zero:
		/// x 1.13 gives 1.25, x 0.125 gives 0.25, and y 2.36 gives 2.4.
		/// </summary>
		public Vector3 RoundVector3(Vector3 input)
		{
			return new Vector3(
				(float)Math.Round(input.x * 4f, MidpointRounding.AwayFromZero) / 4f,
				(float)Math.Round(input.y * 10f, MidpointRounding.AwayFromZero) / 10,
				(float)Math.Round(input.z * 4f, MidpointRounding.AwayFromZero) / 4f);
		}

		public Vector3 GetFixedTargetPosition()
		{
			return FixPosition(transform.position);
		}

		public Vector3 FixPosition(Vector3 position)
		{
			return BlockCollider?.ClosestPoint(position) ?? position;
		}

		public bool CheckTargetCollideWithBounds()
		{
			// Builds the box from the collider's axis-aligned world bounds but turns it by the
			// gizmo's rotation before testing against the selected-model collider layer.
			return CheckCollideWithBounds(TargetCollider.bounds.center, TargetCollider.bounds.extents, transform.rotation, "BuilderSelectedModelCollider");
		}

		public bool CheckCollideWithBounds(Vector3 position, Vector3 extents, Quaternion rotation, string layerName)
		{
			// The layer index becomes a single-bit mask, so only colliders on that one layer are
			// tested.
			return Physics.CheckBox(position, extents, rotation, 1 << LayerMask.NameToLayer(layerName));
		}

		public void CheckIfTargetIsOutside()
		{
		}

		public bool IsTargetInBounds()
		{
			return Utilities.IsInBounds(BlockCollider, Target);
		}
	}
}
