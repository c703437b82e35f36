/*
 * Three transform actions of the advanced mode; Move is the default value.
 */
namespace TorneZa.Advanced
{
    public enum AdvanceModeActionType
    {
        Move,
        Rotate,
        Scale
    }
}
