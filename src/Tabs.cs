using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Tabs : MonoBehaviour
{
    public Tab TabPerfab;
    public ToggleGroup Group;

    public Tab ActiveTab;
    
    public Dictionary<Tab, GameObject> Items = new();

    /// <summary>
    /// Every added tab resets the selection so the first entry in Items ends up on with only its
    /// content shown. The new tab's listener is attached only in its Start, so the contents and
    /// ActiveTab are set here too.
    /// </summary>
    public void AddTab(string name, GameObject content)
    {
        // Create a new Tab instance from the tab prefab
        var tab = Instantiate(TabPerfab, transform);
        tab.Label.text = name;
        tab.Toggle.group = Group;
        tab.Content = content;
        Items.Add(tab, content);
           
        // Add on tab selected event listener
        tab.OnTabSelected.AddListener((tab) =>
        {
            ActiveTab = tab;
        });

        if (Items.Count > 0)
        {
            foreach (KeyValuePair<Tab, GameObject> pair in Items)
            {
                var childToggle = pair.Key.GetComponent<Toggle>();
                // All toggles go off first so the group never holds two on.
                childToggle.isOn = false;
                pair.Value.SetActive(false);
            }
        }

        // Items always has at least one entry here, so First() cannot throw.
        var firstPair = Items.First();
        var firstChildToggle = firstPair.Key.GetComponent<Toggle>();
        firstChildToggle.isOn = true;
        firstPair.Value.SetActive(true);
        ActiveTab = firstPair.Key;
    }
}
