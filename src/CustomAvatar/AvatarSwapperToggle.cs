 /*
  * Lets a toggle named after an avatar ask for a swap to that avatar when switched on. The toggle
  * starts on when that avatar is already current.
  */
 using City.Zone;
 using TMPro;
 using UnityEngine;
 using UnityEngine.EventSystems;
 using UnityEngine.UI;

 namespace CustomAvatar
{
    [RequireComponent(typeof(Toggle))]
    public class AvatarSwapperToggle : MonoBehaviour
    {
        [SerializeField] private PlayerAvatar playerAvatar;

        private Toggle toggle;

        private void Start()
        {
            this.toggle = this.GetComponent<Toggle>();
            this.CheckEnable();
        }

        private void CheckEnable()
        {
            // Detaching first keeps the pre-selection below from raising a swap. Removing a
            // listener that was never added has no effect.
            this.toggle.onValueChanged.RemoveListener(OnToggleChange);

            // The toggle's GameObject name must equal the avatar's Name exactly. A toggle that
            // doesn't match is left as it is and is never switched off here.
            if (this.playerAvatar.AvatarDetail.Name == this.toggle.name)
            {
                this.toggle.isOn = true;
            }

            this.toggle.onValueChanged.AddListener(OnToggleChange);
        }

        private void OnToggleChange(bool value)
        {
            // Only switching on sends a swap, which names the avatar by the toggle's GameObject
            // name and goes to the first IAvatarSwapperHandler up the hierarchy.
            if (value)
            {
                ExecuteEvents.ExecuteHierarchy<IAvatarSwapperHandler>(this.gameObject, null,
                    (x, y) => x.OnAvatarSwap(this.toggle.name));
            }
        }
    }
}
