/*
 * Assigns five video URLs to five players once at start when isVideo is set, then each frame
 * starts every player that is not playing as soon as any key is pressed. The five players are
 * handled independently with the same test, so one key press starts all idle players together, and
 * a player that has stopped or finished waits for the next key press.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Video;

namespace City.Billboard
{
    public class Stand : MonoBehaviour
    {
        [SerializeField] private string url1;
        [SerializeField] private string url2;
        [SerializeField] private string url3;
        [SerializeField] private string url4;
        [SerializeField] private string url5;
        /// <summary>
        /// When false, Start leaves the players' URLs untouched and Update does nothing, so no
        /// player is started from here.
        /// </summary>
        [SerializeField] private bool isVideo;
        [SerializeField] private VideoPlayer player1;
        [SerializeField] private VideoPlayer player2;
        [SerializeField] private VideoPlayer player3;
        [SerializeField] private VideoPlayer player4;
        [SerializeField] private VideoPlayer player5;

        private void Start()
        {
            if (isVideo)
            {
                player1.url = url1;
                player2.url = url2;
                player3.url = url3;
                player4.url = url4;
                player5.url = url5;
            }
        }

        private void Update()
        {
            // Keyboard.current is null when no keyboard is connected; the videos then wait for one.
            if (isVideo && Keyboard.current != null)
            {
                // wasPressedThisFrame stays true for the whole frame, so this check and the four
                // below all see the same press.
                if (!player1.isPlaying && Keyboard.current.anyKey.wasPressedThisFrame)
                {
                    player1.Play();
                }

                if (!player2.isPlaying && Keyboard.current.anyKey.wasPressedThisFrame)
                {
                    player2.Play();
                }

                if (!player3.isPlaying && Keyboard.current.anyKey.wasPressedThisFrame)
                {
                    player3.Play();
                }

                if (!player4.isPlaying && Keyboard.current.anyKey.wasPressedThisFrame)
                {
                    player4.Play();
                }

                if (!player5.isPlaying && Keyboard.current.anyKey.wasPressedThisFrame)
                {
                    player5.Play();
                }
            }
        }
    }
}
