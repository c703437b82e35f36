/*
 * Whether an object sits on the ground or on a wall; Ground is the default.
 */
namespace TorneZa.Objects
{
    public enum BuildableObjectSurfacePlacement
    {
        Ground,
        Wall
    }
}
