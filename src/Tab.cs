using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Tab : MonoBehaviour
{
    public TextMeshProUGUI Label;
    public Toggle Toggle;
    
    /// <summary>
    /// Tab content GameObject. This must not be null.
    /// </summary>
    public GameObject Content;
    
    /// <summary>
    /// Event on tab selected.
    /// </summary>
    public UnityEvent<Tab> OnTabSelected;
    
    /// <summary>
    /// The listener is added in Start, so toggle changes made earlier do not show or hide Content.
    /// </summary>
    void Start()
    {
        // Add value change event listener
        Toggle.onValueChanged.AddListener((selected) =>
        {
            // Update child content active state the same as toggle
            Content.SetActive(selected);

            // Invoke on tab selected event
            if (selected)
            {
                // Fires only when the tab turns on, not when the group turns it off.
                OnTabSelected?.Invoke(this);
            }
        });
    }
}
