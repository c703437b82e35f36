/*
 * Tests how the city's trigger components respond when the player's character controller is moved
 * into and out of a 2 by 2 by 2 trigger box centred at (0, 1, 5). Trigger builds that box inside
 * Host.Build, adds the component under test and lets a callback set its fields, then runs one
 * frame so the scene settles before the test moves anything. Walk moves the controller and runs a
 * frame so that enter and exit callbacks are dispatched before the next assertion. Billboard wires
 * a TwoSide with two video faces, and BillboardFetches counts the fetches it has made by reading
 * the host log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using City;
using City.Billboard;
using City.Block;
using Core;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Video;
using Xunit;

namespace Tests
{
    /// <summary>The city's triggers, met by the city's player as its controller moves into them.</summary>
    public class TriggerTests : CityPlayerTest
    {
        /// <summary>
        /// The box spans z 4 to 6, so a move of 5 along z carries a player starting near the origin
        /// inside it, and a move of -Inside brings it back out.
        /// </summary>
        private static readonly Vector3 Inside = new Vector3(0f, 0f, 5f);

        /// <summary>A trigger box in front of the player, built as a scene load builds it.</summary>
        private static T Trigger<T>(Action<T> wire = null) where T : Component
        {
            T component = null;
            Host.Build(() =>
            {
                var box = new GameObject(typeof(T).Name).AddComponent<BoxCollider>();
                box.transform.position = new Vector3(0f, 1f, 5f);
                box.size = new Vector3(2f, 2f, 2f);
                // As a trigger, the box reports enter and exit events and does not block the
                // controller.
                box.isTrigger = true;
                component = box.gameObject.AddComponent<T>();
                // The callback runs before the frame below, so fields are set before the
                // component's first update.
                wire?.Invoke(component);
            });
            Host.Frame();
            return component;
        }

        private void Walk(Vector3 motion)
        {
            // The move alone does not raise trigger events; they arrive during the following
            // frame.
            player.GetComponent<CharacterController>().Move(motion);
            Host.Frame();
        }

        private static void PressEnter()
        {
            // Enter is held for exactly one frame and released afterwards, so a check for a press
            // made this frame sees it only once.
            Host.Press(Keyboard.current.enterKey);
            Host.Frame();
            Host.Release(Keyboard.current.enterKey);
        }

        private VideoPlayer[] Billboard(string billboardId)
        {
            VideoPlayer[] faces = null;
            Trigger<TwoSide>(billboard =>
            {
                faces = new[] { "Front", "Back" }.Select(name => new GameObject(name).AddComponent<VideoPlayer>()).ToArray();
                // Host.Set assigns fields by name, which reaches fields the component does not
                // expose publicly.
                Host.Set(billboard, "gameApi", World.GameApi);
                Host.Set(billboard, "billboardId", billboardId);
                Host.Set(billboard, "player1", faces[0]);
                Host.Set(billboard, "player2", faces[1]);
            });
            return faces;
        }

        /// <summary>
        /// A log line counts only if it contains both "GetBillboardUrl" and "Result", so each
        /// finished fetch adds one.
        /// </summary>
        private static int BillboardFetches => Host.Log.Count(line => line.Contains("GetBillboardUrl") && line.Contains("Result"));

        [Fact]
        public void TwoSideFetchesItsUrlOnceAndPlaysBothFacesWhileThePlayerIsInside()
        {
            VideoPlayer[] faces = Billboard("Billboard1");

            Walk(Inside);
            // The URL arrives some frames after entry, so frames are run until both faces play.
            Host.RunUntil(() => faces.All(face => face.isPlaying));
            Assert.All(faces, face => Assert.Equal(("https://video.example/billboard1.mp4", true), (face.url, face.isLooping)));
            Walk(-Inside);
            Assert.All(faces, face => Assert.False(face.isPlaying));
            // Re-entering restarts both faces from the URL already held, which is why the count
            // below stays at 1.
            Walk(Inside);
            Assert.All(faces, face => Assert.True(face.isPlaying));
            Assert.Equal(1, BillboardFetches);
        }

        [Fact]
        public void TwoSideAsksAgainAfterAnEmptyAnswer()
        {
            VideoPlayer[] faces = Billboard("Billboard3");
            Walk(Inside);
            // The store has no URL for Billboard3 at first, so this waits for that first, empty
            // answer.
            Host.RunUntil(() => BillboardFetches == 1);
            Walk(-Inside);
            Assert.All(faces, face => Assert.False(face.isPlaying));

            // With a URL now stored, the next entry fetches again, bringing the count to 2.
            Store.Data.Billboards["Billboard3"] = "https://video.example/billboard3.mp4";
            Walk(Inside);
            Host.RunUntil(() => faces.All(face => face.isPlaying));
            Assert.Equal(2, BillboardFetches);
        }

        [Fact]
        public void StandPlaysItsVideosOnAKey()
        {
            VideoPlayer[] screens = null;
            Host.Build(() =>
            {
                var stand = new GameObject("Stand").AddComponent<Stand>();
                screens = Enumerable.Range(1, 5).Select(i => new GameObject("Screen" + i).AddComponent<VideoPlayer>()).ToArray();
                Host.Set(stand, "isVideo", true);
                for (int i = 1; i <= 5; i++)
                {
                    Host.Set(stand, "url" + i, "https://video.example/stand" + i + ".mp4");
                    Host.Set(stand, "player" + i, screens[i - 1]);
                }
            });
            // Two frames pass with no key pressed, so no screen should have started.
            Host.Frames(2);
            Assert.DoesNotContain(screens, screen => screen.isPlaying);

            Host.Press(Keyboard.current.wKey);
            Host.Frame();
            // The last character of "Screen1" to "Screen5" is its digit, so each screen must be
            // playing the URL with the same number.
            Assert.All(screens, screen => Assert.True(screen.isPlaying && screen.url.EndsWith("/stand" + screen.name[^1] + ".mp4"), screen.url));
        }

        [Fact]
        public void PopupShowsItsPromptWhileThePlayerIsInsideAndOpensItsUrlOnlyThen()
        {
            var prompt = new GameObject("Prompt");
            PopupUrlTrigger popup = Trigger<PopupUrlTrigger>(trigger =>
            {
                trigger.Ui = prompt;
                trigger.Url = "https://shop.example";
                Host.Set(trigger, "urlOpener", Host.CreateAsset<UrlOpener>());
            });
            Assert.False(prompt.activeSelf);
            PressEnter();
            popup.OpenUrl();
            // Outside the box, neither the key nor a direct OpenUrl call opens anything.
            Assert.Empty(Host.OpenedUrls);

            Walk(Inside);
            Assert.True(prompt.activeSelf);
            PressEnter();
            popup.OpenUrl();
            // Inside, the key and the direct call each open the URL once, giving two entries.
            Assert.Equal(new[] { "https://shop.example", "https://shop.example" }, Host.OpenedUrls);
            Walk(-Inside);
            Assert.False(prompt.activeSelf);
        }

        [Fact]
        public void ParticlesPlayWhileThePlayerIsInside()
        {
            var particles = Trigger<ParticleController>().GetComponent<ParticleSystem>();

            Walk(Inside);
            Assert.True(particles.isPlaying);
            Walk(-Inside);
            Assert.False(particles.isPlaying);
        }

        [Fact]
        public void CollisionDetectionAddsItsMaterialToWhatEnters()
        {
            var marker = new Material(Shader.Find("Standard")) { name = "Collision" };
            Trigger<CollisionDetection>(detection => detection.CollisionMaterial = marker);
            GameObject model = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // Unity raises trigger events only when one of the pair has a rigidbody, and a
            // kinematic one keeps the cube from falling.
            model.AddComponent<Rigidbody>().isKinematic = true;
            int before = model.GetComponent<Renderer>().sharedMaterials.Length;

            model.transform.position = new Vector3(0f, 1f, 5f);
            Host.Frame();
            Material[] materials = model.GetComponent<Renderer>().sharedMaterials;
            Assert.Equal(before + 1, materials.Length);
            // The marker is appended after the cube's existing materials.
            Assert.Same(marker, materials[^1]);
        }

        [Fact]
        public void ColliderEventsCallTheirFieldsThenTheirEventsWithIsPlayerInsideSetFirst()
        {
            var calls = new List<string>();
            ColliderEvents events = Trigger<ColliderEvents>();
            events.onEnter = () => calls.Add("onEnter " + events.IsPlayerInside);
            events.Enter += () => calls.Add("Enter " + events.IsPlayerInside);
            events.onExit = () => calls.Add("onExit " + events.IsPlayerInside);
            events.Exit += () => calls.Add("Exit " + events.IsPlayerInside);

            Walk(Inside);
            Walk(-Inside);
            // Each field callback runs before its event, and IsPlayerInside has already changed
            // when either one runs.
            Assert.Equal(new[] { "onEnter True", "Enter True", "onExit False", "Exit False" }, calls);
        }
    }
}
