using System.Net.Http;
using System.Threading.Tasks;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class StartTests : CityTest
    {
        private static Task<HttpResponseMessage> SignIn(string query) => new HttpClient().GetAsync("http://localhost:54345/" + query);

        private void PressLogin()
        {
            World.BuildScenes();
            Host.Frame();
            Host.ClickButton(World.LoginButton);
            Host.RunUntil(() => Host.OpenedUrls.Count == 1);
        }

        [Fact]
        public void SignInWithATokenStartsTheCity()
        {
            PressLogin();
            Task<HttpResponseMessage> reply = SignIn("?token=alice");
            Host.RunUntil(() => reply.IsCompleted);

            Assert.Equal(200, (int)reply.Result.StatusCode);
            Assert.Equal("{\"Status\":200,\"Message\":\"success\"}", reply.Result.Content.ReadAsStringAsync().Result);
            Assert.Equal("https://studio.example", string.Join("", reply.Result.Headers.GetValues("Access-Control-Allow-Origin")));
            Assert.Equal("alice", World.Token.Token);
            Host.RunUntil(() => World.Slider.value == 100f && !World.Progress.gameObject.activeSelf);

            Assert.True(World.SignalRClient.IsConnected);
            Assert.True(SceneManager.GetSceneByName("GangnamCity").isLoaded);
            Assert.True(SceneManager.GetSceneByName("Zone1").isLoaded);
            Assert.Equal("GangnamCity", SceneManager.GetActiveScene().name);
            Assert.True(World.Constructions.ConstructionsDto.ContainsKey(1));
            Assert.Equal(Example.CityWorld.SpawnOf(1), GameObject.Find("Player").transform.position);
        }

        [Fact]
        public void SignInWithoutATokenStartsNothingAndFreesThePort()
        {
            PressLogin();
            Task<HttpResponseMessage> reply = SignIn("");
            Host.RunUntil(() => reply.IsCompleted);

            Assert.Equal(400, (int)reply.Result.StatusCode);
            Host.Frames(10);
            Assert.False(SceneManager.GetSceneByName("GangnamCity").IsValid());
            Assert.Equal("", World.Token.Token);

            World.Login.gameObject.SetActive(true);
            Host.ClickButton(World.LoginButton);
            Host.RunUntil(() => Host.OpenedUrls.Count == 2);
            Task<HttpResponseMessage> second = SignIn("?token=bob");
            Host.RunUntil(() => second.IsCompleted);
            Assert.Equal(200, (int)second.Result.StatusCode);
        }
    }
}
