/*
 * When a land row's toggle is switched on, calls OnLandSelect with the row's block on the nearest
 * object up the parent chain that handles it. Switching the toggle off sends nothing, so
 * deselecting a land row is never reported.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Belvevik.DTO;
using System;
using City.Block;
using Random = UnityEngine.Random;
using UnityEngine.EventSystems;
using Ui.LandView;

namespace Ui.Map.ListMap
{
    [RequireComponent(typeof(Toggle))]
    [RequireComponent(typeof(LandItem))]
    public class LandSelectEvent : MonoBehaviour
    {
        private Toggle toggle;
        private LandItem landItem;
        private void Start()
        {
            toggle = GetComponent<Toggle>();
            landItem = GetComponent<LandItem>();
            toggle?.onValueChanged.AddListener(OnToggleValueChanged);
        }

        private void OnToggleValueChanged(bool value)
        {
            if (value)
            {
                ExecuteEvents.ExecuteHierarchy<ILandSelectHandler>(gameObject, null, (x, y) => x.OnLandSelect(landItem.BlockDto));
            }
        }
    }
}
