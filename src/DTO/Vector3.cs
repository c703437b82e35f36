namespace Belvevik.DTO
{
    /// <summary>
    /// Position, rotation or scale as sent over the wire; Core.Utilities converts it to and from
    /// the engine's Vector3.
    /// </summary>
    [System.Serializable]
    public class Vector3
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        public Vector3()
        {
        }

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
