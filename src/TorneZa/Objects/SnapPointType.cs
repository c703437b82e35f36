namespace TorneZa.Objects
{
    /// <summary>
    /// Snap points only join points of the same type. The code names no type; each point keeps
    /// the value set on it.
    /// </summary>
    public enum SnapPointType
    {
    }
}
