/*
 * Shows a short text message on top of its sibling UI, then hides it after a delay. Awake stores
 * the component as the static Instance and hides it until first use.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Ui
{
    public class MessageBox : MonoBehaviour
    {

        public TextMeshProUGUI Text;
        public Image MessageParent;

        public static MessageBox Instance { get; private set; } 

        private void Awake()
        {
            Instance = this;
            gameObject.SetActive(false);
        }

        public void Show(string message, int delayInSeconds = 2)
        {
            // Only the alpha is changed, forced to 1 so the box is fully opaque while the
            // material's colour is kept.
            MessageParent.material.color = new Color(MessageParent.material.color.r, MessageParent.material.color.g, MessageParent.material.color.b, 1);
            transform.SetAsLastSibling();
            gameObject.SetActive(true);
            Text.text = message;
            // An earlier message's fade-out is stopped, so it cannot hide this one early.
            StopAllCoroutines();
            StartCoroutine(MessageFadeOut(delayInSeconds));
        }

        private IEnumerator MessageFadeOut(float delayInSeconds)
        {
            yield return new WaitForSeconds(delayInSeconds);
            gameObject.SetActive(false);
        }
    }
}
