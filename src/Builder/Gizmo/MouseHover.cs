/*
 * Controls highlight and grab state for a gizmo handle mesh. The static CurrentSelected is shared
 * by all handles, so at most one is grabbed at a time, and while one is grabbed every other handle
 * shows HideMaterial. A real left or middle press grabs a handle only when none is grabbed, and
 * the matching release frees it. SimulatedPointerDown grabs without a real press, and LateUpdate
 * frees that grab once the left mouse button is up. LateUpdate reads Mouse.current, so a mouse
 * must be present.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Builder.Gizmo
{
	[RequireComponent(typeof(MeshRenderer))]
	public class MouseHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
	{
		public static MouseHover CurrentSelected;
		public bool IsSelected => CurrentSelected == this;
		public bool IsHovered;

		public Material SelectMaterial;
		public Material HideMaterial;
		public float ScaleFactor = .15f;

		private Vector3 defaultScale;
		private Material defaultMaterial;
		private MeshRenderer meshRenderer;
		private bool simulatedMouseDown;

		private void Awake()
		{
			meshRenderer = GetComponent<MeshRenderer>();
		}

		private void Start()
		{
			defaultScale = transform.localScale;
			defaultMaterial = meshRenderer.material;
		}

		private void LateUpdate()
		{
			// A handle that is hovered with nothing grabbed keeps its highlight instead of being
			// reset to the default material.
			if (CurrentSelected != null && !IsSelected)
			{
				meshRenderer.material = HideMaterial;
			}
			else if(CurrentSelected == null && !IsHovered)
			{
				meshRenderer.material = defaultMaterial;
			}
			
			if (!UnityEngine.InputSystem.Mouse.current.leftButton.isPressed && simulatedMouseDown && CurrentSelected == this)
			{
				simulatedMouseDown = false;
				IsHovered = false;
				CurrentSelected = null;
			}
		}

		private void Highlight()
		{
			meshRenderer.material = SelectMaterial;
		}

		private void UnHighlight()
		{
			meshRenderer.material = defaultMaterial;
		}

		public void Deselect()
		{
			CurrentSelected = null;
			IsHovered = false;
			UnHighlight();
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (IsSelected)
				return;

			IsHovered = true;
			Highlight();
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			IsHovered = false;
			UnHighlight();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Right)
				return;

			// The handle drops its hover highlight at the moment it is grabbed.
			if (CurrentSelected == null)
			{
				UnHighlight();
				CurrentSelected = this;
			}
		}

		public void SimulatedPointerDown()
		{
			if (CurrentSelected == null)
			{
				simulatedMouseDown = true;
				CurrentSelected = this;
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Right)
				return;

			if (CurrentSelected == this)
				CurrentSelected = null;
		}
	}
}
