 /*
  * Loading screen that runs the scene transitions raised by GameSceneManager: entering the city,
  * going to TorneZa, and changing zone. Each handler shows the screen, runs its steps in order,
  * maps each step onto a share of a slider running from 0 to 100, and hides the screen at the end.
  * Long scene operations are polled every 50 ms for their progress while the returned task is
  * pending, and then awaited.
  */
 using Api;
 using City.Block;
 using City.Construction;
 using City.Zone;
 using Cysharp.Threading.Tasks;
 using CustomAvatar;
 using SignalR;
 using TMPro;
 using UnityEngine;
 using UnityEngine.UI;

 namespace Main
{
    public class Progress : MonoBehaviour
    {
        [SerializeField] private UltraverseSignalRClient ultraverseSignalRClient;
        [SerializeField] private GameSceneManager gameSceneManager;
        [SerializeField] private TeleportManager teleportManager;
        [SerializeField] private Slider slider;
        [SerializeField] private TextMeshProUGUI detail;

        [SerializeField] private Blocks blocks;
        [SerializeField] private PlayerAvatar playerAvatar;

        [SerializeField] private WalletApi walletApi;
        [SerializeField] private SettingApi settingApi;

        [SerializeField] private Constructions constructions;

        /// <summary>
        /// Adds one handler for each event, so a second call would add a second set. Each handler
        /// returns its transition's task to whoever raised the event.
        /// </summary>
        public void Initialize()
        {
            this.gameSceneManager.OnStartCity += () =>
            {
                this.gameObject.SetActive(true);
                return this.StartCity();
            };

            this.gameSceneManager.OnTorneZa += () =>
            {
                this.gameObject.SetActive(true);
                return this.TorneZa();
            };

            this.gameSceneManager.OnChangeZone += (zoneId) =>
            {
                // Asking for the zone that is already loaded does nothing and leaves the screen
                // hidden.
                if (zoneId == this.gameSceneManager.CurrentZoneId) return UniTask.CompletedTask;

                this.gameObject.SetActive(true);
                return this.ChangeZone(zoneId);
            };
        }

        private async UniTask StartCity()
        {
            // This chain is not awaited, so the wallet sync and the user data request that follows
            // it run alongside the steps below.
            this.walletApi.Sync().ContinueWith(_ => blocks.GetUserData()).Forget();
            await this.gameSceneManager.UnloadTorneZaScene();
            await settingApi.GetSettings();

            this.slider.value = 3.3333336f;
            await blocks.GetUserData();
            await playerAvatar.GetUserAvatar();

            this.slider.value = 5;

            // ========================
            this.slider.value = 0;
            this.detail.text = "Connecting to the city server ...";

            // Connecting starts here and is awaited after the bar moves. The wait that follows
            // then checks IsConnected each frame until it is true.
            var initializeSignalR = this.ultraverseSignalRClient.Start();

            this.slider.value = 8.333334f;
            await initializeSignalR;

            this.slider.value = 16.666668f;
            await UniTask.WaitUntil(() => this.ultraverseSignalRClient.IsConnected);

            // ========================
            this.slider.value = 33.333336f;
            this.detail.text = "Loading city data ...";

            // The city scene load fills 33 to 66. For example, a LoadOperation.progress of 0.5
            // gives (1 + 0.5) / 3 = 0.5, which sets the slider to 50.
            var loadGangnamCity = this.gameSceneManager.LoadGangnamCityScene();

            // A do-while polls at least once. The await after the loop passes on the result or the
            // exception of the finished task.
            do
            {
                await UniTask.Delay(50);
                var alpha = (1 + this.gameSceneManager.LoadOperation.progress) / 3;
                this.slider.value = alpha * 100;
            } while (loadGangnamCity.Status == UniTaskStatus.Pending);

            await loadGangnamCity;

            // ========================
            this.slider.value = 66.66667f;

            // The zone load starts before the construction sync, so the two run together. Its
            // progress then maps onto 66 to 100; for example, 0.5 gives (2 + 0.5) / 3 ≈ 0.83, or
            // about 83.
            var loadDefaultZone = this.gameSceneManager.LoadZone(1);

            await this.constructions.SyncData(1);
            this.slider.value = 83.33333f;

            do
            {
                await UniTask.Delay(50);
                var alpha = (2 + this.gameSceneManager.LoadOperation.progress) / 3;
                this.slider.value = alpha * 100;
            } while (loadDefaultZone.Status == UniTaskStatus.Pending);

            await loadDefaultZone;

            // The teleport runs only after the zone scene has loaded.
            await this.teleportManager.ToDefaultZone();

            this.slider.value = 100;
            
            this.gameObject.SetActive(false);
        }

        private async UniTask TorneZa()
        {
            this.slider.value = 0;
            this.detail.text = "Clearing city data ...";
            // Unloading the current zone fills 0 to 33.
            var unloadCurrentZone = this.gameSceneManager.UnloadCurrentZone();

            do
            {
                await UniTask.Delay(50);
                // With no zone loaded there is no unload operation, which counts as done.
                this.slider.value = ((this.gameSceneManager.UnloadOperation?.progress ?? 1f) / 3) * 100;
            } while (unloadCurrentZone.Status == UniTaskStatus.Pending);

            await unloadCurrentZone;

            // ========================
            this.slider.value = 33.333336f;

            // Unloading the city fills 33 to 66, and again a missing operation counts as finished.
            var unloadGangnamCity = this.gameSceneManager.UnloadGangnamCityScene();

            do
            {
                await UniTask.Delay(50);
                var alpha = (1 + (this.gameSceneManager.UnloadOperation?.progress ?? 1f)) / 3;
                this.slider.value = alpha * 100;
            } while (unloadGangnamCity.Status == UniTaskStatus.Pending);

            await unloadGangnamCity;

            // ========================
            this.slider.value = 66.66667f;
            this.detail.text = "Loading torneza ...";
            // Loading TorneZa fills 66 to 100 from LoadOperation.
            var loadTorneZa = this.gameSceneManager.LoadTorneZaScene();

            do
            {
                await UniTask.Delay(50);
                var alpha = (2 + this.gameSceneManager.LoadOperation.progress) / 3;
                this.slider.value = alpha * 100;
            } while (loadTorneZa.Status == UniTaskStatus.Pending);

            await loadTorneZa;

            // ========================
            this.slider.value = 100;

            this.gameObject.SetActive(false);
        }

        private async UniTask ChangeZone(int zoneId)
        {
            this.slider.value = 0;
            this.detail.text = "Clearing old zone data ...";
            // Construction data for the new zone is synced before the old zone is unloaded.
            await this.constructions.SyncData(zoneId);

            // ========================
            this.slider.value = 25;
            var unloadCurrentZone = this.gameSceneManager.UnloadCurrentZone();

            do
            {
                await UniTask.Delay(50);
                // Unload progress maps onto 25 to 50; with no zone loaded there is no unload
                // operation, which counts as done.
                var alpha = (1 + (this.gameSceneManager.UnloadOperation?.progress ?? 1f)) / 4;
                this.slider.value = alpha * 100;
            } while (unloadCurrentZone.Status == UniTaskStatus.Pending);

            await unloadCurrentZone;

            // ========================
            this.slider.value = 50;
            this.detail.text = "Loading new zone data ...";
            // The load fills 50 to 100. For example, a progress of 0.5 gives (1 + 0.5) / 2 = 0.75,
            // which sets the slider to 75.
            var loadZone = this.gameSceneManager.LoadZone(zoneId);

            do
            {
                await UniTask.Delay(50);
                var alpha = (1 + this.gameSceneManager.LoadOperation.progress) / 2;
                this.slider.value = alpha * 100;
            } while (loadZone.Status == UniTaskStatus.Pending);

            await loadZone;

            this.slider.value = 100;

            this.gameObject.SetActive(false);
        }
    }
}
