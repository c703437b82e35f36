/*
 * Makes the button react only where its image alpha is at least 0.5, so clicks on transparent
 * parts of the shape are not caught.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Map.GpsMap
{
    [RequireComponent(typeof(Button))]
    public class TransparentButton : MonoBehaviour
    {
        private void Start()
        {
            GetComponent<Button>().image.alphaHitTestMinimumThreshold = 0.5f; 
        }
    }
}
