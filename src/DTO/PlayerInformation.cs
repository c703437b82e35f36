namespace Belvevik.DTO
{
    /// <summary>
    /// Id is the player's hub connection id; LookAt is the yaw in degrees.
    /// </summary>
    [System.Serializable]
    public class PlayerInformation
    {
        public string Id { get; set; }
        public string Wallet { get; set; }
        public Vector3 Position { get; set; }
        public float LookAt { get; set; }
        public float Speed { get; set; }
        public bool IsJumping { get; set; }
    }
}
