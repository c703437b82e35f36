 /*
  * Wires a button so that each click sends its label's text upward as a rotate direction to the
  * nearest IAvatarRotatorHandler.
  */
 using TMPro;
 using UnityEngine;
 using UnityEngine.EventSystems;
 using UnityEngine.UI;

 namespace CustomAvatar
{
    [RequireComponent(typeof(Button))]
    public class AvatarRotatorButtonEvent : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI direction;

        private Button button;

        private void Start()
        {
            this.button = this.GetComponent<Button>();
            this.button?.onClick.AddListener(this.Rotate);
        }

        public void Rotate()
        {
            // The label is read when the button is clicked, so changing its text changes the
            // direction sent. ExecuteHierarchy runs on the first object, this one or an ancestor,
            // that handles the event.
            ExecuteEvents.ExecuteHierarchy<IAvatarRotatorHandler>(this.gameObject, null,
                (x, y) => x.OnRotate(this.direction.text));
        }
    }
}
