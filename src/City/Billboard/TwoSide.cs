/*
 * Plays one video on two players while something is inside this object's trigger. On an entry with
 * no URL known, it fetches the URL from the game API by billboardId and keeps it in the url field,
 * so later entries play at once. Leaving the trigger stops both players, and the entered flag
 * ignores repeated enters or exits until the state flips.
 */
using Api;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Utilities = Core.Utilities;

namespace City.Billboard
{
    public class TwoSide : MonoBehaviour
    {
        [SerializeField] private GameApi gameApi;
        [SerializeField] private string billboardName;
        [SerializeField] private string billboardId;
        [SerializeField] private string url;
        [SerializeField] private VideoPlayer player1;
        [SerializeField] private VideoPlayer player2;
        /// <summary>
        /// True between an enter and the next exit; the fetch reads it to decide whether playback
        /// is still wanted when the URL arrives.
        /// </summary>
        private bool entered;

        private async UniTask GetBillboardUrl()
        {
            var url = await gameApi.GetBillboardUrl(billboardId);
            // An empty answer leaves the url field empty, so the next entry after an exit fetches
            // again.
            if (url == "")
            {
                return;
            }

            player1.url = url;
            player1.playOnAwake = true;
            player1.isLooping = true;

            player2.url = url;
            player2.playOnAwake = true;
            player2.isLooping = true;

            // Played only if the player is still inside; a later entry plays them otherwise.
            if (entered)
            {
                player1.Play();
                player2.Play();
            }

            // Stored only after the players are set up, so later entries take the direct Play path
            // in OnTriggerEnter.
            this.url = url;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (entered)
            {
                return;
            }

            entered = true;

            // On the first entry the fetch both loads and starts playback if the player is still
            // inside, so the Play calls below are skipped.
            if (url == "")
            {
                GetBillboardUrl();
                return;
            }

            if (!player1.isPlaying)
            {
                player1.Play();
            }

            if (!player2.isPlaying)
            {
                player2.Play();
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (!entered)
            {
                return;
            }

            entered = false;

            if (player1.isPlaying)
            {
                player1.Stop();
            }

            if (player2.isPlaying)
            {
                player2.Stop();
            }
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, which clears the
        /// id.
        /// </summary>
        private void Reset()
        {
            billboardId = "";
        }
    }
}
