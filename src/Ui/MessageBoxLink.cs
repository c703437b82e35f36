/*
 * On a click, finds which TextMeshPro link lies under the current mouse position and opens that
 * link's id through the URL opener.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Ui
{
    public class MessageBoxLink : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private TextMeshProUGUI textMeshPro;
        [SerializeField] private Core.UrlOpener urlOpener;

        public void OnPointerClick(PointerEventData eventData)
        {
            // A result of -1 means no link is under the pointer. The null camera is what
            // TextMeshPro expects for an overlay canvas.
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(textMeshPro, Mouse.current.position.ReadValue(), null);
            if (linkIndex != -1)
            {
                TMP_LinkInfo linkInfo = textMeshPro.textInfo.linkInfo[linkIndex];
                string linkID = linkInfo.GetLinkID();
                Debug.Log("Clicked link: " + linkID);
                urlOpener.OpenUrrl(linkID);
            }
        }

    }
}
