using System;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// The start: creates the assets and the start-up scene, presses the sign-in button and runs
    /// frames until stopped, printing what the program does. The server root comes from the first
    /// argument or CITY_SERVER (default http://127.0.0.1:5080).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string server = args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("CITY_SERVER") ?? "http://127.0.0.1:5080";
            Host.UseRealTime = true;
            Host.Reset();
            Host.OnLog = (type, line) =>
            {
                if (type != LogType.Log) Console.WriteLine(line);
            };
            CityWorld world = CityWorld.CreateAssets(server);
            world.BuildScenes();
            Host.Frame();
            Host.ClickButton(world.LoginButton);

            int opened = 0;
            string last = "";
            while (!Host.QuitCalled)
            {
                Host.Frame();
                System.Threading.Thread.Sleep(10);
                for (; opened < Host.OpenedUrls.Count; opened++) Console.WriteLine("Opened " + Host.OpenedUrls[opened] + " - finish the sign-in at http://localhost:54345/?token=<wallet>");
                GameObject player = GameObject.Find("Player");
                string now = "progress " + world.Slider.value.ToString("F0") + " " + world.Detail.text + " | zone " + world.GameSceneManager.CurrentZoneId
                    + " | scenes " + string.Join(",", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name))
                    + (player != null ? " | player " + player.transform.position : "");
                if (now != last) Console.WriteLine(now);
                last = now;
            }
        }
    }
}
