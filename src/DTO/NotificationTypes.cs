namespace Belvevik.DTO
{
    /// <summary>
    /// Server is a message to everyone, Zone to the sender's zone, User to one user.
    /// </summary>
    public enum NotificationTypes
    {
        Server,
        Zone,
        User
    }
}
