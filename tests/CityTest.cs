using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Example;
using Microsoft.AspNetCore.Builder;
using StandIn;

namespace Tests
{
    /// <summary>
    /// A test with the server stand-in running in-process on a free port and the program's assets
    /// made as the example makes them, pointing at it.
    /// </summary>
    public abstract class CityTest : WorldTest, IDisposable
    {
        protected readonly WebApplication Server;
        protected readonly string Root;
        protected readonly CityWorld World;

        protected CityTest()
        {
            // Started off the frame thread: the frame context is only pumped by frames.
            Server = Task.Run(() => global::Server.ServerApp.StartAsync("http://127.0.0.1:0")).Result;
            Root = Server.Urls.First();
            World = CityWorld.CreateAssets(Root);
        }

        /// <summary>Signs the wallet in as the browser would and runs frames until the city has started.</summary>
        protected void SignIn(string wallet = "alice")
        {
            World.BuildScenes();
            Host.Frame();
            Host.ClickButton(World.LoginButton);
            Host.RunUntil(() => Host.OpenedUrls.Count == 1);
            Task<HttpResponseMessage> reply = new HttpClient().GetAsync("http://localhost:54345/?token=" + wallet);
            Host.RunUntil(() => reply.IsCompleted && World.Slider.value == 100f && !World.Progress.gameObject.activeSelf);
        }

        /// <summary>Starts the city as Login does once it has the wallet's token, without the
        /// browser round trip, and runs frames until the city has started.</summary>
        protected void StartCityAs(string wallet)
        {
            World.BuildScenes();
            Host.Frame();
            World.Token.SetToken(wallet);
            World.GameSceneManager.StartCity();
            Host.RunUntil(() => World.Slider.value == 100f && !World.Progress.gameObject.activeSelf);
        }

        protected global::Server.Store Store => global::Server.ServerApp.Store(Server);

        public void Dispose()
        {
            Host.Reset();
            Task.Run(() => Server.StopAsync()).Wait();
        }
    }
}
