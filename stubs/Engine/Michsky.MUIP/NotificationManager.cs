// Stand-in for Modern UI Pack's NotificationManager: keeps a title and a description; Open shows the
// notification's object and UpdateUI writes the two texts into its title and description labels, when set.
using TMPro;
using UnityEngine;

namespace Michsky.MUIP
{
    public class NotificationManager : MonoBehaviour
    {
        public string title = "";
        public string description = "";
        [SerializeField] private TextMeshProUGUI titleObj;
        [SerializeField] private TextMeshProUGUI descriptionObj;

        public void Open() => gameObject.SetActive(true);

        public void UpdateUI()
        {
            if (titleObj != null) titleObj.text = title;
            if (descriptionObj != null) descriptionObj.text = description;
        }
    }
}
