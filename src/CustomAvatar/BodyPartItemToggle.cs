 /*
  * One thumbnail option. When switched on, it sends its part Id and option index up the hierarchy
  * to the first IBodyPartHandler.
  */
 using UnityEngine;
 using UnityEngine.EventSystems;
 using UnityEngine.UI;

 namespace CustomAvatar
{
    public class BodyPartItemToggle : MonoBehaviour
    {
        [field: SerializeField] public Toggle Toggle { get; private set; }
        [field: SerializeField] public Image Image { get; private set; }
        public BodyPart BodyPart { get; set; }
        public int ItemIndex { get; set; }

        private void Start()
        {
            // Switching off is ignored, so inside a toggle group only the newly chosen item
            // reports, once for each change.
            this.Toggle.onValueChanged.AddListener(value =>
            {
                if (value)
                {
                    ExecuteEvents.ExecuteHierarchy<IBodyPartHandler>(this.gameObject, null,
                        (x, y) => x.OnBodyPartChanged(this.BodyPart.Id, this.ItemIndex));
                }
            });
        }
    }
}
