/*
 * Lets the player pick either the list map or the gps map. Each button creates its map prefab
 * inside the container and hides the button row.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Belvevik.DTO;
using System;
using City.Block;
using Random = UnityEngine.Random;
using Ui.Map.ListMap;
using Ui.Map.GpsMap;

namespace Ui.Map
{
    public class MapTypeSelect : MonoBehaviour
    {
        [SerializeField] private Transform mapContainer;
        [SerializeField] private GameObject mapTypeButtonsParent;
        [SerializeField] private Button listMapButton;
        [SerializeField] private Button gpsMapButton;
        [SerializeField] private ListMap.ListMap listMapPrefab;
        [SerializeField] private GpsMap.GpsMap gpsMapPrefab;

        private void Start()
        {
            listMapButton.onClick.AddListener(ListMapSelected);
            gpsMapButton.onClick.AddListener(GpsMapSelected);
        }

        private void ListMapSelected()
        {
            // Hiding the buttons after creating a map keeps a second map from being added over the
            // first while the row stays hidden.
            Instantiate(listMapPrefab, mapContainer);
            mapTypeButtonsParent.SetActive(false);
        }

        private void GpsMapSelected()
        {
            Instantiate(gpsMapPrefab, mapContainer);
            mapTypeButtonsParent.SetActive(false);
        }
    }
}
