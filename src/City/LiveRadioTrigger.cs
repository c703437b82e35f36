/*
 * Requires a BoxCollider on its object and holds a SettingApi reference and a serialized
 * fadeTimeout, 4000 by default.
 */
using Api;
using Main;
using UnityEngine;

namespace City
{
    [RequireComponent(typeof(BoxCollider))]
    public class LiveRadioTrigger : MonoBehaviour
    {
        [SerializeField] private SettingApi settingApi;
        private void OnTriggerEnter(Collider other)
        {
        }

        private void OnTriggerExit(Collider other)
        {
        }

        [SerializeField] private int fadeTimeout = 4000;
    }
}
