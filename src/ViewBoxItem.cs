/*
 * One entry in a selectable list that raises OnSelect with itself when its toggle turns on, unless
 * it is locked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Toggle))]
public class ViewBoxItem : MonoBehaviour
{
    public bool IsSelected => ItemToggle.isOn;

    public string Id;
    public string PackageId;
    public Image Icon;
    public Image Lock;
    public Toggle ItemToggle;
    public GameObject Model;

    public UnityEvent<ViewBoxItem> OnSelect;
    public bool IsLocked = false;

    void Start()
    {
        if (IsLocked)
        {
            ItemToggle.interactable = false;
        }

        // Add on selected event listener
        ItemToggle.onValueChanged.AddListener((selected) =>
        {
            // This is checked on every change because IsLocked can be set after Start, so a locked
            // entry turned on by code reports nothing.
            if (IsLocked)
            {
                return;
            }

            if (selected)
            {
                OnSelect?.Invoke(this);
            }
        });
    }
}
