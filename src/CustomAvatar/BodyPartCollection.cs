 /*
  * Holds the references for one generated row of options: its caption, the toggle group its items
  * join, and a toggle for clearing the choice.
  */
 using TMPro;
 using UnityEngine;
 using UnityEngine.UI;

 namespace CustomAvatar
{
    public class BodyPartCollection : MonoBehaviour
    {
        [field: SerializeField] public TextMeshProUGUI Label { get; private set; }
        [field: SerializeField] public ToggleGroup ToggleGroup { get; private set; }
        [field: SerializeField] public Toggle ClearItemToggle { get; private set; }
    }
}
