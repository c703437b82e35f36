 /*
  * Turns the avatar model to face one of four directions when a rotate event names one.
  */
 using UnityEngine;

 namespace CustomAvatar
{
    public class AvatarRotator : MonoBehaviour, IAvatarRotatorHandler
    {
        [SerializeField] private GameObject avatar;

        /// <summary>
        /// Front sets a yaw of 180, Back 0, Left -90 and Right 90 about the local up axis. Any
        /// other string, including one that differs only in casing, leaves the rotation as it is.
        /// </summary>
        public void OnRotate(string direction)
        {
            if (direction == "Front")
            {
                this.avatar.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            }
            else if (direction == "Left")
            {
                this.avatar.transform.localRotation = Quaternion.Euler(0f, -90f, 0f);
            }
            else if (direction == "Back")
            {
                this.avatar.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            }
            else if (direction == "Right")
            {
                this.avatar.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
            }
        }
    }
}
