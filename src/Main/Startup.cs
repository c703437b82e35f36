 /*
  * On start, subscribes the loading screen to scene events and then shows the login screen.
  */
 using Api;
 using Core;
 using Cysharp.Threading.Tasks;
 using Player;

 namespace Main
{
    using UnityEngine;

    public class Startup : MonoBehaviour
    {
        [SerializeField] private Login login;
        [SerializeField] private Progress progress;
        [SerializeField] private GameSceneManager gameSceneManager;

        private void Start()
        {
            // The handlers are registered first, so a transition started from login finds the
            // loading screen ready.
            this.progress.Initialize();
            this.login.gameObject.SetActive(true);
        }
    }
}
