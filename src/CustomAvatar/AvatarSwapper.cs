 /*
  * Shows the current avatar's name in a text label whenever the PlayerAvatar asset reports a
  * change.
  */
 using City.Zone;
 using TMPro;
 using UnityEngine;

 namespace CustomAvatar
{
    public class AvatarSwapper : MonoBehaviour
    {
        [SerializeField] private PlayerAvatar playerAvatar;
        [SerializeField] private TextMeshProUGUI characterName;

        private void Awake()
        {
            this.playerAvatar.OnAvatarChanged += this.AvatarChanged;
        }

        /// <summary>
        /// The PlayerAvatar asset outlives this component, so the handler is removed here to stop
        /// the event from calling into a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            this.playerAvatar.OnAvatarChanged -= this.AvatarChanged;
        }

        private void AvatarChanged()
        {
            this.characterName.text = this.playerAvatar.AvatarDetail.Name;
        }
    }
}
