/*
 * Holds the nine text fields that GizmoManager fills with the selected object's position, rotation
 * and scale.
 */
using TMPro;
using UnityEngine;

namespace Builder.Gizmo
{
	public class GizmoTransform : MonoBehaviour
	{
		public TMP_InputField XPosition;
		public TMP_InputField YPosition;
		public TMP_InputField ZPosition;

		public TMP_InputField XRotation;
		public TMP_InputField YRotation;
		public TMP_InputField ZRotation;

		public TMP_InputField XScale;
		public TMP_InputField YScale;
		public TMP_InputField ZScale;
	}
}
