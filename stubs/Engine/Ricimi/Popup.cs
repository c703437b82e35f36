// Stand-in for Ricimi's Popup: Open shows the popup's object; Close destroys it (at the end of the frame).
using UnityEngine;

namespace Ricimi
{
    public class Popup : MonoBehaviour
    {
        public void Open() => gameObject.SetActive(true);

        public void Close() => Destroy(gameObject);
    }
}
