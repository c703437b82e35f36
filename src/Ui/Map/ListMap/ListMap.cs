/*
 * Empty component marking the list map prefab that MapTypeSelect instantiates.
 */
using City.Block;
using Belvevik.DTO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Ricimi;
using Core;
using Api;

namespace Ui.Map.ListMap
{
    public class ListMap : MonoBehaviour
    {
    
    }
}
