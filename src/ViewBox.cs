/*
 * Builds a list of selectable model entries and reports which one the user picked. AddItem creates
 * an entry from the prefab, fills its fields and wires its selection event so Selected is updated
 * before OnSelectionChanged fires. Locked entries show a lock icon and cannot be toggled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;


[RequireComponent(typeof(ToggleGroup))]
public class ViewBox : MonoBehaviour
{
    public ViewBoxItem ItemPrefab;
    public ToggleGroup ToggleGroup;

    public GameObject ViewBoxItemParent; 
    
    public List<ViewBoxItem> Items = new();

    public UnityEvent<ViewBoxItem> OnSelectionChanged;

    ViewBoxItem _selected;
    public ViewBoxItem Selected => _selected;

    public void AddItem(string modelId, string packageId, GameObject model, bool isLocked, Sprite icon)
    {
        var viewboxItem = Instantiate(ItemPrefab, ViewBoxItemParent.transform);
        viewboxItem.Id = modelId;
        viewboxItem.PackageId = packageId;
        viewboxItem.Icon.sprite = icon;
        viewboxItem.Model = model;
        viewboxItem.IsLocked = isLocked;
        viewboxItem.Lock.gameObject.SetActive(isLocked);
        viewboxItem.ItemToggle.interactable = !isLocked;
        viewboxItem.OnSelect.AddListener((item) =>
        {
            _selected = item;
            OnSelectionChanged?.Invoke(_selected);
        });

        // Joining the shared group lets only one entry be on at a time.
        viewboxItem.ItemToggle.group = ToggleGroup;
        Items.Add(viewboxItem);
    }
}
