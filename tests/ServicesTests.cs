/*
 * Checks the shared service components and assets one at a time, outside the city. Each test
 * builds its objects by hand, sets serialized fields through Host.Set, and creates assets with
 * initial field values through Host.CreateAsset. Frames and time are advanced through the host, so
 * enable, start and update logic run before the assertions. Results are read from component state
 * and from what the host records: log lines, opened URLs and quit calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Main;
using Michsky.MUIP;
using Ricimi;
using ScriptableObjects;
using Services;
using Services.Data;
using Services.Events;
using Services.Register;
using Services.UI;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ServicesTests : WorldTest
    {
        /// <summary>
        /// Creates a named child with a RectTransform, parented without keeping its world position.
        /// When the new object already has T, as with RectTransform, that component is returned
        /// instead of adding a second.
        /// </summary>
        private static T Child<T>(Component parent, string name) where T : Component
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent.transform, false);
            return child.GetComponent<T>() ?? child.AddComponent<T>();
        }

        [Fact]
        public void EventAssetsCallTheirInspectorListenersBeforeTheirSubscribers()
        {
            // After the first frame, the percent text starts hidden.
            var progress = new GameObject("Progress").AddComponent<SpinnerProgress>();
            var percent = Child<TextMeshProUGUI>(progress, "Percent");
            Host.Set(progress, "percentText", percent);
            var close = new GameObject("Close").AddComponent<CloseApp>();
            Host.Frame();
            Assert.False(percent.gameObject.activeSelf);

            var onFloat = new UnityEvent<float>();
            // The inspector listener writes the percent text, and the code subscriber reads it.
            // Seeing "42.5 %" therefore shows the inspector listener ran first, and the listener
            // also unhid the text.
            Host.AddPersistentListener(onFloat, progress, "UpdatePercent");
            var floatEvent = Host.CreateAsset<FloatEvent>(("UnityHappened", onFloat));
            string seen = null;
            floatEvent.Happened += _ => seen = percent.text;
            floatEvent.Raise(42.5f);
            Assert.Equal("42.5 %", seen);
            Assert.True(percent.gameObject.activeSelf);
            // UpdateProgress takes a fraction and shows a whole percent: 0.456 becomes 45.6, which
            // rounds to "46%".
            progress.UpdateProgress(0.456f);
            Assert.Equal("46%", percent.text);

            var onRaise = new UnityEvent();
            // The same order holds for the plain transmitter: the quit listener has already run
            // when the subscriber reads QuitCalled.
            Host.AddPersistentListener(onRaise, close, "Exit");
            var quit = Host.CreateAsset<Services.Events.EventTransmitter>(("UnityHappened", onRaise));
            bool quitFirst = false;
            quit.Happened += () => quitFirst = Host.QuitCalled;
            quit.Raise();
            Assert.True(quitFirst);

            var state = Host.CreateAsset<TwoStateEventTransmitter>();
            var states = new List<bool>();
            state.Activated += () => states.Add(state.IsActive);
            state.Deactivated += () => states.Add(state.IsActive);
            // Activated and Deactivated fire after IsActive is updated, so the recorded values are
            // true and then false.
            state.Activate();
            state.Deactivate();
            Assert.Equal(new[] { true, false }, states);

            // Raising logs one information line unless ignoreInformationLog is set, so the two
            // raises give a single entry.
            Host.CreateAsset<Core.EventTransmitter>().Raise();
            Host.CreateAsset<Core.EventTransmitter>(("ignoreInformationLog", true)).Raise();
            Assert.Single(Host.Log, "Log: information => EventTransmitter -> event raised.");
        }

        [Fact]
        public void VariablesAndHoldersKeepTheValueAndNotifyOnEverySet()
        {
            // With setDefaultValueOnEnable set, the variable takes its default value when enabled.
            Assert.True(Host.CreateAsset<BoolVariable>(("setDefaultValueOnEnable", true), ("defaultValue", true)).Value);
            // A Value set at creation is not what is read back: the fresh variable reads 0.
            var progress = Host.CreateAsset<FloatVariable>(("Value", 0.5f));
            Assert.Equal(0f, progress.Value);
            var values = new List<float>();
            progress.OnValueChanged += values.Add;
            // SetValue notifies on every call, even when the value does not change.
            progress.SetValue(0.3f);
            progress.SetValue(0.3f);
            Assert.Equal(new[] { 0.3f, 0.3f }, values);

            var holder = Host.CreateAsset<CameraHolder>();
            Camera camera = null, seen = null;
            holder.ValueChanged += _ => seen = holder.Value;
            // Registering the camera inside the build step stores it in the holder. The subscriber
            // finds the new Value already set when it is notified.
            Host.Build(() =>
            {
                camera = new GameObject("Main Camera").AddComponent<Camera>();
                Host.Set(camera.gameObject.AddComponent<CameraRegister>(), "cameraUpdate", holder);
            });
            Assert.Same(camera, holder.Value);
            Assert.Same(camera, seen);
        }

        [Fact]
        public void CoroutineRunnerListsWhatItStartedUntilStopped()
        {
            var runner = new GameObject("Runner").AddComponent<CoroutineRunner>();
            int ticks = 0;
            IEnumerator Tick()
            {
                while (true)
                {
                    ticks++;
                    yield return null;
                }
            }
            // One coroutine ticks forever, and the other is an empty enumerator that finishes at
            // once. After two frames both are still listed, so the list keeps what was started
            // until it is stopped.
            Coroutine ticking = runner.StartCoroutine(Tick()), done = runner.StartCoroutine(Enumerable.Empty<object>().GetEnumerator());
            Host.Frames(2);
            Assert.Equal(new[] { ticking, done }, runner.RunningCoroutines);

            // The tick started after the stop runs its first step at once, then StopAllCoroutines
            // halts it. Ticks therefore grows by exactly one, and the list ends empty.
            runner.StopCoroutine(ticking);
            int stoppedAt = ticks;
            runner.StartCoroutine(Tick());
            runner.StopAllCoroutines();
            Host.Frames(2);
            Assert.Equal(stoppedAt + 1, ticks);
            Assert.Empty(runner.RunningCoroutines);
        }

        [Fact]
        public void SpinnerAndWarningOpenUnderTheCanvas()
        {
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            var spinner = Host.CreateAsset<SpinnerManager>(("spinner", Host.Prefab("Spinner", root => root.AddComponent<Popup>()).GetComponent<Popup>()));
            // After two opens, two closes and one more open, exactly one spinner popup sits under
            // the canvas.
            spinner.Open();
            spinner.Open();
            spinner.Close();
            spinner.Close();
            spinner.Open();
            Host.Frame();
            Assert.Single(canvas.GetComponentsInChildren<Popup>());

            var warning = Host.Prefab("Warning", root =>
            {
                var manager = root.AddComponent<NotificationManager>();
                Host.Set(manager, "titleObj", Child<TextMeshProUGUI>(manager, "Title"));
                Host.Set(manager, "descriptionObj", Child<TextMeshProUGUI>(manager, "Description"));
            });
            // The service opens the warning prefab under the canvas with a fixed title and a
            // description about out-of-bounds objects.
            Host.CreateAsset<NotificationService>(("warningNotificationManager", warning.GetComponent<NotificationManager>())).Open();
            var shown = canvas.GetComponentInChildren<NotificationManager>();
            Assert.Equal("Cannot save", shown.transform.Find("Title").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("There is one or more object which is out of block bounds.", shown.transform.Find("Description").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void TabsTurnTheFirstTabOnAndTheContentFollowsItsToggle()
        {
            var tabs = new GameObject("Tabs").AddComponent<Tabs>();
            tabs.Group = tabs.gameObject.AddComponent<ToggleGroup>();
            tabs.TabPerfab = Host.Prefab("Tab", root =>
            {
                var tab = root.AddComponent<Tab>();
                tab.Toggle = root.AddComponent<Toggle>();
                tab.Label = Child<TextMeshProUGUI>(tab, "Label");
            }).GetComponent<Tab>();
            GameObject models = new GameObject("Models"), uploads = new GameObject("Uploads");
            // Adding two tabs turns the first one's toggle on and, after a frame, shows only its
            // content. Clicking a tab switches both the active tab and the shown content.
            tabs.AddTab("Models", models);
            tabs.AddTab("Uploads", uploads);
            Host.Frame();
            Tab first = tabs.Items.Keys.First(), second = tabs.Items.Keys.Last();
            Assert.Equal(new[] { true, false }, new[] { first.Toggle.isOn, second.Toggle.isOn });
            Assert.Equal(new[] { true, false }, new[] { models.activeSelf, uploads.activeSelf });
            Assert.Same(first, tabs.ActiveTab);

            Host.ClickObject(second.gameObject);
            Assert.Equal(new[] { false, true }, new[] { models.activeSelf, uploads.activeSelf });
            Assert.Same(second, tabs.ActiveTab);
            Host.ClickObject(first.gameObject);
            Assert.Equal(new[] { true, false }, new[] { models.activeSelf, uploads.activeSelf });
            Assert.Same(first, tabs.ActiveTab);
        }

        [Fact]
        public void ViewBoxSelectsOnlyUnlockedItems()
        {
            var box = new GameObject("ViewBox").AddComponent<ViewBox>();
            box.ToggleGroup = box.GetComponent<ToggleGroup>();
            box.ViewBoxItemParent = box.gameObject;
            box.ItemPrefab = Host.Prefab("Item", root =>
            {
                var item = root.AddComponent<ViewBoxItem>();
                item.ItemToggle = root.GetComponent<Toggle>();
                item.Icon = Child<Image>(item, "Icon");
                item.Lock = Child<Image>(item, "Lock");
            }).GetComponent<ViewBoxItem>();
            var picked = new List<ViewBoxItem>();
            box.OnSelectionChanged.AddListener(picked.Add);
            // The fourth argument marks an item locked, and only the locked item shows its lock
            // image.
            box.AddItem("box", "basic", null, false, null);
            box.AddItem("tower", "premium", null, true, null);
            Host.Frame();
            ViewBoxItem free = box.Items[0], locked = box.Items[1];
            Assert.Equal(new[] { false, true }, new[] { free.Lock.gameObject.activeSelf, locked.Lock.gameObject.activeSelf });

            // A locked item cannot be selected, whether by click or by forcing its toggle on. The
            // free item does select, and the selection event fires exactly once, with that item.
            Host.ClickObject(locked.gameObject);
            Assert.False(locked.IsSelected);
            locked.ItemToggle.isOn = true;
            Assert.Null(box.Selected);
            Host.ClickObject(free.gameObject);
            Assert.Same(free, box.Selected);
            Assert.Equal(new[] { free }, picked);
        }

        [Theory]
        [InlineData(TextAnchor.MiddleCenter, 0f, 0f)]
        [InlineData(TextAnchor.UpperLeft, -100f, 50f)]
        public void RadialLayoutPutsTheChildrenOnItsCircle(TextAnchor alignment, float x, float y)
        {
            RadialLayout layout = null;
            Host.Build(() =>
            {
                layout = new GameObject("Radial", typeof(RectTransform)).AddComponent<RadialLayout>();
                ((RectTransform)layout.transform).sizeDelta = new Vector2(200f, 100f);
                layout.childAlignment = alignment;
                Host.Set(layout, "distance", 10f);
                Host.Set(layout, "spaceAngel", 90f);
                for (int i = 0; i < 4; i++) ((RectTransform)Child<RectTransform>(layout, "Item" + i)).anchorMin = Vector2.zero;
            });
            Host.Frame();
            var expected = new[] { new Vector3(10f, 0f), new Vector3(0f, -10f), new Vector3(-10f, 0f), new Vector3(0f, 10f) };
            RectTransform[] children = layout.transform.Cast<RectTransform>().ToArray();
            for (int i = 0; i < 4; i++) Assert.True((children[i].localPosition - expected[i] - new Vector3(x, y)).magnitude < 1e-4f, children[i].localPosition.ToString());
            Assert.All(children, child => Assert.Equal(new Vector2(0.5f, 0.5f), child.anchorMin));
        }

        [Fact]
        public void SafeAreaAnchorsAndFpsText()
        {
            Rect screen = Screen.safeArea;
            // The safe area is overridden here and restored in finally, so later tests see the
            // original.
            Screen.safeArea = new Rect(48f, 54f, 1824f, 972f);
            try
            {
                var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
                var safe = canvas.gameObject.AddComponent<SafeArea>();
                Host.Set(safe, "canvas", canvas);
                Host.Set(safe, "safeAreaTransform", Child<RectTransform>(canvas, "Safe"));
                var fps = Child<FpsCounter>(canvas, "Fps");
                Host.RunFor(0.55f);
                var area = (RectTransform)canvas.transform.Find("Safe");
                // The anchors are the safe rectangle's edges as fractions of the screen size, for
                // example 48 becomes 0.025 and 54 becomes 0.05.
                Assert.Equal((0.025f, 0.05f, 0.975f, 0.95f), (area.anchorMin.x, area.anchorMin.y, area.anchorMax.x, area.anchorMax.y));
                // After 0.55 seconds the counter shows frames per second with two decimals.
                Assert.Equal("50.00 FPS", fps.GetComponent<TextMeshProUGUI>().text);
            }
            finally
            {
                Screen.safeArea = screen;
            }
        }

        [Fact]
        public void DebugStatusSwitchesTheLogOnItsAction()
        {
            // The debug action toggles whether logs appear. The first press turns them on and logs
            // the change; the second hides the later log and logs no change message.
            Host.Build(() => Host.Set(new GameObject("Debug").AddComponent<DebugStatus>(), "action", new InputAction("Debug")));
            Debug.Log("hidden");
            Host.PerformAction("Debug");
            Debug.Log("shown");
            Host.PerformAction("Debug");
            Debug.Log("hidden again");
            Assert.Equal(new[] { "Log: debug status changed", "Log: shown" }, Host.Log);
        }

        [Fact]
        public void TriggerEntryTouchIdUrlAndCallbackIds()
        {
            var trigger = new GameObject("Pad").AddComponent<EventTrigger>();
            var ids = new List<int>();
            // A right-button pointer down that is not a touch reports touch id 1, and a touch
            // event reports its own id, 3.
            trigger.AddEventTriggerListener(EventTriggerType.PointerDown, data => ids.Add(((PointerEventData)data).GetTouchId()));
            Host.PointerDown(trigger.gameObject, PointerEventData.InputButton.Right);
            trigger.OnPointerDown(new ExtendedPointerEventData(null) { pointerType = UIPointerType.Touch, touchId = 3 });
            Assert.Equal(new[] { 1, 3 }, ids);

            // OpenUrrl hands the URL to the host unchanged.
            Host.CreateAsset<UrlOpener>().OpenUrrl("https://studio.example/help");
            Assert.Equal(new[] { "https://studio.example/help" }, Host.OpenedUrls);

            var callbacks = Host.CreateAsset<JavaScriptCallback>();
            Action callback = () => { };
            // Each registration returns a new GUID string. The two ids differ even for the same
            // callback, across two callback assets, with the second argument set.
            string first = callbacks.RegisterCallback(callback), second = Host.CreateAsset<JavaScriptCallback>().RegisterCallback(callback, true);
            Assert.True(Guid.TryParse(first, out _) && Guid.TryParse(second, out _));
            Assert.NotEqual(first, second);
        }
    }
}
