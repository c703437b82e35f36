/*
 * Listens to an RTG transform gizmo and keeps its object inside limitCollider. Every transform is
 * allowed; afterwards the object is pulled to the box's closest point and the gizmo moves to
 * match. limitCollider must be assigned before the first transform.
 */
using RTG;
using UnityEngine;

namespace Builder.Gizmo
{
	public class GizmoRestriction : MonoBehaviour, IRTTransformGizmoListener
	{
		[SerializeField] private BoxCollider limitCollider;

		public bool OnCanBeTransformed(RTG.Gizmo transformGizmo)
		{
			transformGizmo.ObjectTransformGizmo.RefreshPositionAndRotation();
			return true;
		}

		public void OnTransformed(RTG.Gizmo transformGizmo)
		{
			gameObject.transform.position = limitCollider.ClosestPoint(gameObject.transform.position);
			transformGizmo.Transform.Position3D = gameObject.transform.position;
		}

		public void SetCollider(BoxCollider limitCollider)
		{
			this.limitCollider = limitCollider;
		}
	}
}
