using System;

namespace Belvevik.DTO
{
    /// <summary>
    /// A chat message from the hub; SenderId is the sender's connection id.
    /// </summary>
    [Serializable]
    public class Notification
    {
        public string SenderId { get; set; }
        public string SenderName { get; set; }
        public string Text { get; set; }
        public DateTimeOffset Time { get; set; }
        public NotificationTypes NotificationType { get; set; }
    }
}
