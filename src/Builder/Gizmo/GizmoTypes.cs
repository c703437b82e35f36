/*
 * Four gizmo modes; Hand is the first, so it is the default value.
 */
namespace Builder.Gizmo
{
    public enum GizmoTypes
    {
        Hand,
        Movement,
        Rotation,
        Scale
    }
}
