/*
 * Drives the city's start-up and scene changes end to end through a host that steps frames one at
 * a time. Each test presses the login and answers the app's local redirect with or without a
 * token, or calls a teleport or scene manager method. It then samples the progress bar and the
 * loaded scenes on every frame until a condition holds. Record is the core: it keeps one sample
 * per frame, so assertions can check the order and overlap of states, not just where they end.
 * StartCity presses the login and waits for its URL before it sends the redirect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using City.Zone;
using Cysharp.Threading.Tasks;
using Services.Scene;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Example.CityWorld;

namespace Tests
{
    /// <summary>
    /// Each test starts from the fixture the base class sets up. Tests that need a running city
    /// call StartCity or StartCityAs first.
    /// </summary>
    public class StartTests : CityTest
    {
        /// <summary>
        /// The query is appended as given, so an empty string requests the bare root and "?token="
        /// sends an empty token. The task is returned without being awaited, and callers step
        /// frames until it completes.
        /// </summary>
        private static Task<HttpResponseMessage> Redirect(string query) => new HttpClient().GetAsync("http://localhost:54345/" + query);

        /// <summary>
        /// A name with no matching scene gives an invalid Scene whose isLoaded is false. So this is
        /// true only for a scene that is present and fully loaded, and it does not throw.
        /// </summary>
        private static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

        /// <summary>
        /// Found by name on each read, so it reflects whichever Player object is live at that
        /// moment. If none exists, reading .transform on the null result throws.
        /// </summary>
        private static Transform Player => GameObject.Find("Player").transform;

        /// <summary>Runs frames until done holds, sampling each frame.</summary>
        private static List<T> Record<T>(Func<T> sample, Func<bool> done)
        {
            var samples = new List<T>();
            Host.RunUntil(() =>
            {
                // The sample is taken before done is checked, so the frame on which done first
                // holds is recorded too. The last entry therefore shows the end state, which
                // checks such as values.Last() rely on. If done already holds on the first call,
                // the list has one element.
                samples.Add(sample());
                return done();
            });
            return samples;
        }

        /// <summary>
        /// Pairs the slider value with the detail text on the same frame, so a text can be matched
        /// to the value shown with it.
        /// </summary>
        private List<(float value, string text)> Bar(Func<bool> done) => Record(() => (World.Slider.value, World.Detail.text), done);

        private void PressLogin()
        {
            World.BuildScenes();
            // One frame runs between building the scenes and clicking login.
            Host.Frame();
            Host.ClickButton(World.LoginButton);
            // The wait is for a count of exactly 1, so this assumes no URL was opened earlier in
            // the test.
            Host.RunUntil(() => Host.OpenedUrls.Count == 1);
        }

        /// <summary>Signs in as alice and runs the city start to its end, sampling the bar each frame.</summary>
        private (HttpResponseMessage reply, List<(float value, string text)> bar) StartCity()
        {
            PressLogin();
            Task<HttpResponseMessage> reply = Redirect("?token=alice");
            // Sampling stops only when the reply has arrived, the bar reads 100 and the progress
            // panel is hidden, so the list covers the whole start.
            List<(float, string)> bar = Bar(() => reply.IsCompleted && World.Slider.value == 100f && !World.Progress.gameObject.activeSelf);
            // Result does not block here, because the loop above ends only once the task has
            // completed.
            return (reply.Result, bar);
        }

        /// <summary>
        /// Stores a construction of one box at the origin with unit scale for the given block id. A
        /// test can then see which block ids the city loaded into each zone.
        /// </summary>
        private void Construction(string blockId) => Store.SaveConstruction(new global::Server.ConstructionDto(blockId,
            new List<global::Server.BuildingDto> { new("box", "basic", null, null, new(0, 0, 0), new(0, 0, 0), new(1, 1, 1)) }));

        /// <summary>
        /// Steps frames until the task leaves Pending, whether it succeeded, faulted or was
        /// cancelled. Callers that care about the outcome check Status themselves.
        /// </summary>
        private void Await(UniTask task) => Host.RunUntil(() => task.Status != UniTaskStatus.Pending);

        [Fact]
        public void SignInWithATokenStartsTheCity()
        {
            // Saved before the start, so it is loaded with zone 1's data.
            Construction("A1");
            (HttpResponseMessage reply, List<(float value, string text)> bar) = StartCity();

            Assert.Equal(200, (int)reply.StatusCode);
            Assert.Equal("{\"Status\":200,\"Message\":\"success\"}", reply.Content.ReadAsStringAsync().Result);
            Assert.Equal("https://studio.example", string.Join("", reply.Headers.GetValues("Access-Control-Allow-Origin")));
            Assert.Equal("alice", World.Token.Token);
            // The first sampled frame shows an empty bar.
            Assert.Equal(0f, bar[0].value);
            // Empty texts are dropped and repeats collapsed. This checks that both messages
            // appear, in this order, however many frames each one lasts.
            Assert.Equal(new[] { "Connecting to the city server ...", "Loading city data ..." }, bar.Select(b => b.text).Where(t => !string.IsNullOrEmpty(t)).Distinct());
            float[] values = bar.Select(b => b.value).ToArray();
            // Comparing the values with their sorted copy shows the bar never moves backwards.
            Assert.Equal(values.Order(), values);
            // Both intermediate steps must show on some frame, so the bar stops at each one and
            // does not jump past it.
            Assert.Contains(33.333336f, values);
            Assert.Contains(66.66667f, values);
            Assert.Equal(100f, values.Last());

            Assert.True(World.SignalRClient.IsConnected);
            Assert.True(Loaded("GangnamCity") && Loaded("Zone1"));
            Assert.Equal("GangnamCity", SceneManager.GetActiveScene().name);
            // Assert.Single fails unless zone 1 holds exactly one construction, the one saved
            // above.
            Assert.Equal("A1", Assert.Single(World.Constructions.ConstructionsDto[1]).BlockId);
            Assert.Equal(1, World.GameSceneManager.CurrentZoneId);
            Assert.Equal(SpawnOf(1), Player.position);
            Assert.False(World.Progress.gameObject.activeSelf);
        }

        [Fact]
        public void SignInWithoutATokenStartsNothingAndLeavesTheLoginForAnotherTry()
        {
            PressLogin();
            // Both the empty query and an empty token value count as having no token. Each round
            // checks the failure and that the login can be pressed again.
            foreach (string failing in new[] { "", "?token=" })
            {
                Task<HttpResponseMessage> reply = Redirect(failing);
                Host.RunUntil(() => reply.IsCompleted);

                Assert.Equal(400, (int)reply.Result.StatusCode);
                Assert.Equal("{\"Status\":400,\"Message\":\"failed\"}", reply.Result.Content.ReadAsStringAsync().Result);
                // Ten extra frames give any wrongly started load time to appear before the scenes
                // are checked.
                Host.Frames(10);
                // IsValid is false only for a scene that was never added, so this also rules out a
                // city scene that is still loading.
                Assert.False(SceneManager.GetSceneByName("GangnamCity").IsValid());
                Assert.Equal("", World.Token.Token);
                Assert.True(World.Login.gameObject.activeInHierarchy);

                // Counting from the current total lets each retry wait for exactly one new URL.
                int opened = Host.OpenedUrls.Count;
                Assert.True(Host.ClickButton(World.LoginButton));
                Host.RunUntil(() => Host.OpenedUrls.Count == opened + 1);
            }

            // After both failures a real token still starts the city, so the failed tries left
            // nothing behind that blocks a start.
            Task<HttpResponseMessage> second = Redirect("?token=bob");
            Host.RunUntil(() => second.IsCompleted && Loaded("GangnamCity"));
            Assert.Equal(200, (int)second.Result.StatusCode);
            Assert.Equal("bob", World.Token.Token);
            Assert.False(World.Login.gameObject.activeSelf);
        }

        [Fact]
        public void ToZoneSwapsTheZoneAndJoinsItOnTheHub()
        {
            StartCity();
            // Saved after the start, so F1 can reach zone 2's data only through the zone change
            // loading constructions.
            Construction("F1");
            UniTask change = World.TeleportManager.ToZone(2);
            List<(int zone, bool zone1, bool zone2)> frames = Record(() => (World.GameSceneManager.CurrentZoneId, Loaded("Zone1"), Loaded("Zone2")), () => change.Status != UniTaskStatus.Pending);

            Assert.Equal(UniTaskStatus.Succeeded, change.Status);
            Assert.Equal("F1", Assert.Single(World.Constructions.ConstructionsDto[2]).BlockId);
            // No frame has both zones loaded, so the old zone goes before the new one arrives.
            Assert.DoesNotContain(frames, f => f.zone1 && f.zone2);
            // The current id reads 2 only on frames where Zone2 is already loaded.
            Assert.All(frames.Where(f => f.zone == 2), f => Assert.True(f.zone2));
            // At least one frame has Zone1 gone and the id not yet 2, which is the gap between the
            // unload and the load.
            Assert.Contains(frames, f => !f.zone1 && f.zone != 2);
            Assert.False(Loaded("Zone1"));
            Assert.Equal(2, World.GameSceneManager.CurrentZoneId);
            Assert.Equal(SpawnOf(2), Player.position);
            // The hub's player lists update on later frames. Frames run until the player is listed
            // in Zone2, and only then is Zone1's list checked to be empty.
            Host.RunUntil(() => Store.World("Zone2").PlayersInformation.Any(p => p.Wallet == "alice"));
            Assert.Empty(Store.World("Zone1").PlayersInformation);

            // The Scene handle is kept so the repeat call below can be shown to reload nothing.
            Scene zone2 = SceneManager.GetSceneByName("Zone2");
            // A change to the zone already current completes at once, shows no progress and leaves
            // the same Scene in place.
            Assert.Equal(UniTaskStatus.Succeeded, World.TeleportManager.ToZone(2).Status);
            Host.Frames(5);
            Assert.False(World.Progress.gameObject.activeSelf);
            Assert.Equal(zone2, SceneManager.GetSceneByName("Zone2"));
        }

        [Fact]
        public void TeleportsPutThePlayerAtASpecialPlaceOrBeforeABlock()
        {
            StartCity();
            ZoneDetail zone1 = World.ZoneDetailPack.ZoneDetails.First(z => z.Id == 1);
            // The player is moved to the origin first, so the teleport must actually set the
            // position.
            var place = Host.CreateAsset<SpecialPlace>(("ZoneDetail", zone1), ("SpawnPosition", new Vector3(5f, 0f, 7f)), ("SpawnRotation", new Vector3(0f, 45f, 0f)));
            Player.position = Vector3.zero;
            Await(World.TeleportManager.ToSpecialPlace(place));
            Assert.Equal(new Vector3(5f, 0f, 7f), Player.position);
            // Compared to three decimals, since Euler angles are read back from a quaternion.
            Assert.Equal(45f, Player.eulerAngles.y, 3);

            // F2 lies in zone 2, so this teleport also changes the zone.
            Await(World.TeleportManager.ToBlock(World.Blocks.BlocksDto["F2"]));
            Assert.Equal(2, World.GameSceneManager.CurrentZoneId);
            Transform block = GameObject.Find("F2").transform;
            Assert.Equal(block.Find("TeleportPosition").position, Player.position);
            // An angle under 0.01 degrees between the player's forward and the block shows the
            // player faces the block.
            Assert.True(Vector3.Angle(Player.forward, block.position - Player.position) < 0.01f);
        }

        [Fact]
        public void TorneZaReplacesTheCityInThirdsAndStartCityComesBack()
        {
            StartCity();
            UniTask open = World.GameSceneManager.OpenTorneZa().Value;
            List<(float value, string text, bool zone, bool city, bool torneZa)> frames = Record(() => (World.Slider.value, World.Detail.text, Loaded("Zone1"), Loaded("GangnamCity"), Loaded("TorneZa")),
                () => open.Status != UniTaskStatus.Pending);

            Assert.Equal(UniTaskStatus.Succeeded, open.Status);
            // The three ranges split the bar into thirds. While the zone is loaded the bar stays
            // in the first third. Once the zone is gone but the city remains, it sits in the
            // middle third. After the city is gone it is in the last third. The small margins
            // absorb float rounding.
            Assert.All(frames.Where(f => f.zone), f => Assert.True(f.value <= 33.34f && f.city && !f.torneZa));
            Assert.All(frames.Where(f => !f.zone && f.city), f => Assert.InRange(f.value, 33.33f, 66.67f));
            Assert.All(frames.Where(f => !f.city), f => Assert.InRange(f.value, 66.66f, 100f));
            // At least one frame falls in the middle phase, so the zone is unloaded before the
            // city.
            Assert.Contains(frames, f => !f.zone && f.city);
            // Texts shown before the clearing message are skipped, and the rest must be exactly
            // these two, in order.
            Assert.Equal(new[] { "Clearing city data ...", "Loading torneza ..." }, frames.Select(f => f.text).SkipWhile(t => t != "Clearing city data ...").Distinct());
            Assert.Equal(100f, World.Slider.value);
            Assert.Equal("TorneZa", SceneManager.GetActiveScene().name);
            Assert.False(World.Progress.gameObject.activeSelf);

            UniTask back = World.GameSceneManager.StartCity().Value;
            List<(bool city, bool torneZa)> scenes = Record(() => (Loaded("GangnamCity"), Loaded("TorneZa")), () => back.Status != UniTaskStatus.Pending);
            // Going back never has the city and the editor scene loaded at the same time.
            Assert.DoesNotContain(scenes, s => s.city && s.torneZa);
            Assert.False(SceneManager.GetSceneByName("TorneZa").IsValid());
            Assert.True(Loaded("GangnamCity") && Loaded("Zone1"));
            Assert.Equal(SpawnOf(1), Player.position);
        }

        [Fact]
        public void TorneZaOpensWhenNoZoneIsLoaded()
        {
            StartCityAs("alice");
            // The zone is unloaded first, so opening TorneZa has no zone to clear.
            Await(World.GameSceneManager.UnloadCurrentZone());

            Await(World.GameSceneManager.OpenTorneZa().Value);

            Assert.True(Loaded("TorneZa"));
            Assert.False(World.Progress.gameObject.activeSelf);
        }

        [Fact]
        public void SceneLoaderSwapsScenesDropsAChangeAskedDuringOneAndShowsItsProgress()
        {
            // Loading each registered scene only creates a root object named after it, so a test
            // can tell whose content exists.
            foreach (string name in new[] { "A", "B", "C" }) Host.RegisterScene(name, () => new GameObject(name + "Root"));
            var loader = Host.CreateAsset<SceneLoader>();
            SceneDetail Detail(string name) => Host.CreateAsset<SceneDetail>(("sceneName", name));
            Slider slider = null;
            SceneProgress progress = null;
            // SceneProgress gets its loader and slider through private fields set by name inside
            // Host.Build.
            Host.Build(() =>
            {
                slider = new GameObject("Slider").AddComponent<Slider>();
                progress = slider.gameObject.AddComponent<SceneProgress>();
                Host.Set(progress, "sceneLoader", loader);
                Host.Set(progress, "progressSlider", slider);
            });
            Assert.False(progress.gameObject.activeSelf);

            int finished = 0;
            loader.ChangeScene(Detail("A"), () => finished++);
            // Sampling runs until the callback has fired once and the bar is hidden again, so it
            // covers the whole change.
            List<(bool shown, float value)> bar = Record(() => (progress.gameObject.activeSelf, slider.value), () => finished == 1 && !progress.gameObject.activeSelf);
            Assert.True(Loaded("A"));
            Assert.Contains(bar, b => b.shown);
            Assert.Equal(1f, bar.Last().value);

            loader.ChangeScene(Detail("B"), () => finished++);
            // This change is asked for while B is still loading. It is dropped, so its callback,
            // which would add 10, never fires.
            loader.ChangeScene(Detail("C"), () => finished += 10);
            Host.RunUntil(() => finished == 2);
            // Ten more frames make sure the dropped change does not start late.
            Host.Frames(10);
            Assert.Equal(2, finished);
            Assert.False(SceneManager.GetSceneByName("A").IsValid());
            Assert.True(Loaded("B"));
            Assert.False(SceneManager.GetSceneByName("C").IsValid());
            Assert.Equal("B", SceneManager.GetActiveScene().name);
            // The loader's own record of the current scene agrees with the scene manager's active
            // scene.
            Assert.Equal("B", loader.CurrentScene.SceneName);
            Assert.NotNull(GameObject.Find("BRoot"));
            Assert.Null(GameObject.Find("ARoot"));

            // Frames of 0.2 s: the bar samples each operation of the change while it runs.
            Host.RunUntil(() => !progress.gameObject.activeSelf);
            // The old frame step is restored in finally, so a failed assertion does not leave the
            // slow step in place.
            float step = Host.FrameStep;
            Host.FrameStep = 0.2f;
            try
            {
                loader.ChangeScene(Detail("C"));
                List<float> slow = Record(() => slider.value, () => !progress.gameObject.activeSelf);
                // Values below one half and values above it each appear on two frames, one group
                // for each operation of the change.
                Assert.Equal(2, slow.Count(v => v > 0f && v < 0.5f));
                Assert.Equal(2, slow.Count(v => v > 0.5f && v < 1f));
            }
            finally
            {
                Host.FrameStep = step;
            }
        }
    }
}
