// Stand-in for the engine's object world: the live game objects by scene, their lifecycle calls
// (Awake, OnEnable, Start, OnDisable, OnDestroy), deferred Destroy, Instantiate's clone, and
// the per-frame phases that Host runs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    /// <summary>
    /// Tracks scenes, live objects and imported assets, and runs the engine's lifecycle messages
    /// for them. Objects made while prefabDepth is above zero become prefabs that never wake. Other
    /// objects join the loading scene, or else the active one. Objects made inside Deferred are
    /// woken only once the build returns, so a clone's Awake sees its fields already copied.
    /// Activity changes compare each object's activeInHierarchy before and after, then send Awake
    /// and OnEnable, or OnDisable, to objects whose activity flipped. Destroy with a delay waits
    /// until Time.time reaches the due time.
    /// </summary>
    internal sealed class SceneData
    {
        private static int nextHandle;

        internal readonly string name;
        internal readonly int buildIndex;
        internal readonly int handle = ++nextHandle;
        internal bool isLoaded;

        internal SceneData(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        internal Scene Scene => new Scene(this);
    }

    internal static class World
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        internal static SceneData activeScene;
        internal static SceneData loadingScene;
        internal static SceneData dontDestroyScene;
        internal static int prefabDepth;

        private static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        private static readonly List<(Object target, float due)> pendingDestroys = new List<(Object, float)>();
        private static readonly List<List<GameObject>> deferred = new List<List<GameObject>>();

        internal static void Register(GameObject gameObject)
        {
            if (prefabDepth > 0)
            {
                gameObject.isPrefab = true;
                return;
            }
            gameObject.sceneData = loadingScene ?? activeScene;
            all.Add(gameObject);
            if (deferred.Count > 0) deferred[^1].Add(gameObject);
        }

        internal static IEnumerable<GameObject> AllGameObjects() => all.Where(g => !g.destroyed && g.scene.isLoaded).ToArray();

        internal static IEnumerable<GameObject> Roots() => AllGameObjects().Where(g => g.transform.parent == null);

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return assets.Where(a => !a.destroyed && type.IsInstanceOfType(a)).ToArray();
            if (type == typeof(GameObject)) return AllGameObjects().Where(g => includeInactive || g.activeInHierarchy).ToArray();
            return AllGameObjects()
                .Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components)
                .Where(c => !c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled))
                .ToArray();
        }

        internal static Component CreateComponent(Type type, GameObject owner)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.owner = owner;
            Serialization.InitDefaults(component);
            return component;
        }

        private static bool Sleeping(GameObject gameObject) => gameObject.isPrefab || deferred.Any(list => list.Contains(gameObject));

        /// <summary>Runs Awake and OnEnable for a component just added, when its object is active.</summary>
        internal static void Wake(Component component)
        {
            if (Sleeping(component.gameObject) || !component.gameObject.activeInHierarchy) return;
            AwakeAndEnable(component);
        }

        private static void AwakeAndEnable(Component component)
        {
            if (component.destroyed) return;
            if (!component.awoken)
            {
                component.awoken = true;
                component.OnStandInAwake();
                if (component is MonoBehaviour) Messages.Call(component, "Awake");
            }
            if (component.destroyed || !(component is Behaviour behaviour) || !behaviour.enabled || !component.gameObject.activeInHierarchy) return;
            component.OnStandInEnable();
            if (component is MonoBehaviour mono)
            {
                Messages.Call(mono, "OnEnable");
                if (!mono.started && !pendingStarts.Contains(mono)) pendingStarts.Add(mono);
            }
        }

        private static void Disable(Component component)
        {
            if (!component.awoken || !(component is Behaviour behaviour) || !behaviour.enabled) return;
            component.OnStandInDisable();
            if (component is MonoBehaviour mono) Messages.Call(mono, "OnDisable");
        }

        /// <summary>Defers Awake and OnEnable of the objects made inside build until build is done, as a scene load does.</summary>
        internal static void Deferred(Action build)
        {
            var made = new List<GameObject>();
            deferred.Add(made);
            try
            {
                build();
            }
            finally
            {
                deferred.Remove(made);
            }
            foreach (GameObject gameObject in made)
            {
                if (gameObject.destroyed || Sleeping(gameObject) || !gameObject.activeInHierarchy) continue;
                foreach (Component component in gameObject.components.ToArray()) AwakeAndEnable(component);
            }
        }

        internal static void ChangeActive(GameObject gameObject, bool value, Action apply)
        {
            Dictionary<GameObject, bool> before = Subtree(gameObject).ToDictionary(g => g, g => g.activeInHierarchy);
            apply();
            Propagate(before);
        }

        internal static void HierarchyActivityChanged(GameObject gameObject, bool wasActive)
        {
            if (wasActive == gameObject.activeInHierarchy) return;
            Dictionary<GameObject, bool> before = Subtree(gameObject).ToDictionary(g => g, g => g == gameObject ? wasActive : wasActive && g.activeSelf && Ancestors(g, gameObject));
            Propagate(before);
        }

        private static bool Ancestors(GameObject gameObject, GameObject top)
        {
            for (Transform t = gameObject.transform.parent; t != null && t.gameObject != top; t = t.parent)
            {
                if (!t.gameObject.activeSelf) return false;
            }
            return true;
        }

        private static void Propagate(Dictionary<GameObject, bool> before)
        {
            foreach (KeyValuePair<GameObject, bool> entry in before)
            {
                GameObject gameObject = entry.Key;
                if (gameObject.destroyed || Sleeping(gameObject)) continue;
                bool now = gameObject.activeInHierarchy;
                if (now == entry.Value) continue;
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (now) AwakeAndEnable(component);
                    else
                    {
                        Disable(component);
                        if (component is MonoBehaviour mono) mono.StopAllCoroutines();
                    }
                }
            }
        }

        private static IEnumerable<GameObject> Subtree(GameObject gameObject)
        {
            yield return gameObject;
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                foreach (GameObject descendant in Subtree(child.gameObject)) yield return descendant;
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!behaviour.awoken || behaviour.destroyed || Sleeping(behaviour.gameObject) || !behaviour.gameObject.activeInHierarchy) return;
            if (behaviour.enabled) AwakeAndEnable(behaviour);
            else
            {
                behaviour.OnStandInDisable();
                if (behaviour is MonoBehaviour mono) Messages.Call(mono, "OnDisable");
            }
        }

        internal static void ParentChanged(GameObject gameObject)
        {
            Transform parent = gameObject.transform.parent;
            if (parent == null) return;
            foreach (GameObject descendant in Subtree(gameObject))
            {
                if (parent.gameObject.isPrefab != descendant.isPrefab) continue;
                descendant.sceneData = parent.gameObject.sceneData;
            }
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            if (root.isPrefab) return;
            dontDestroyScene ??= new SceneData("DontDestroyOnLoad", -1) { isLoaded = true };
            foreach (GameObject descendant in Subtree(root)) descendant.sceneData = dontDestroyScene;
        }

        internal static void QueueDestroy(Object target, float delay)
        {
            target.destroyQueued = true;
            pendingDestroys.Add((target, Time.time + delay));
        }

        internal static void DestroyNow(Object target)
        {
            if (target is null || target.destroyed) return;
            switch (target)
            {
                case GameObject gameObject:
                    DestroyGameObject(gameObject);
                    break;
                case Transform transform:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component component:
                    DestroyComponent(component, true);
                    break;
                case ScriptableObject asset:
                    Messages.Call(asset, "OnDisable");
                    Messages.Call(asset, "OnDestroy");
                    asset.destroyed = true;
                    assets.Remove(asset);
                    break;
                default:
                    target.destroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject gameObject)
        {
            bool live = !gameObject.isPrefab;
            if (live && gameObject.activeInHierarchy)
            {
                foreach (GameObject descendant in Subtree(gameObject).ToArray())
                {
                    if (!descendant.activeInHierarchy) continue;
                    foreach (Component component in descendant.components.ToArray())
                    {
                        Disable(component);
                        if (component is MonoBehaviour mono) mono.StopAllCoroutines();
                    }
                }
            }
            foreach (GameObject descendant in Subtree(gameObject).ToArray())
            {
                foreach (Component component in descendant.components.ToArray()) DestroyComponent(component, false);
                descendant.destroyed = true;
                all.Remove(descendant);
            }
            Transform parent = gameObject.transform.parent;
            parent?.children.Remove(gameObject.transform);
        }

        private static void DestroyComponent(Component component, bool alone)
        {
            if (component.destroyed) return;
            if (alone && component.gameObject.activeInHierarchy) Disable(component);
            if (component is MonoBehaviour mono)
            {
                mono.StopAllCoroutines();
                if (component.awoken) Messages.Call(mono, "OnDestroy");
                pendingStarts.Remove(mono);
            }
            component.OnStandInDestroy();
            component.destroyed = true;
            if (alone) component.gameObject.components.Remove(component);
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject asset)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(asset.GetType(), true);
                Serialization.CopyFields(asset, copy, new Dictionary<Object, Object>());
                copy.name = asset.name + "(Clone)";
                EnableAsset(copy);
                return copy;
            }
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = null;
            Deferred(() =>
            {
                clone = CloneTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                {
                    if (pair.Key is Component from && !(from is Transform)) Serialization.CopyFields(from, pair.Value, map);
                    if (pair.Key is Component fromComponent) fromComponent.CopyStandInState((Component)pair.Value, map);
                }
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, worldPositionStays && position == null);
                if (position != null)
                {
                    clone.transform.position = position.Value;
                    clone.transform.rotation = rotation.Value;
                }
                else if (parent == null && source.transform.parent != null)
                {
                    clone.transform.position = source.transform.position;
                    clone.transform.rotation = source.transform.rotation;
                }
            });
            return original is GameObject ? clone : map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (!source.activeSelf) copy.SetActive(false);
            foreach (Component component in source.components)
            {
                if (component.destroyed) continue;
                Component added = component is Transform ? copy.AddComponentInternal(component.GetType()) : copy.AddComponentInternal(component.GetType());
                map[component] = added;
                if (component is Behaviour behaviour) ((Behaviour)added).SetEnabledQuietly(behaviour.enabled);
            }
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal static void EnableAsset(ScriptableObject asset)
        {
            assets.Add(asset);
            Messages.Call(asset, "Awake");
            Messages.Call(asset, "OnEnable");
        }

        internal static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours()) Messages.Call(behaviour, message);
        }

        private static MonoBehaviour[] Behaviours() => all
            .Where(g => !g.destroyed && g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<MonoBehaviour>())
            .Where(b => b.enabled && !b.destroyed)
            .ToArray();

        internal static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                MonoBehaviour[] starting = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (MonoBehaviour behaviour in starting)
                {
                    if (behaviour.destroyed || behaviour.started || !behaviour.isActiveAndEnabled) continue;
                    behaviour.started = true;
                    Messages.Call(behaviour, "Start");
                }
            }
        }

        internal static void RunPhase(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled && Messages.Has(behaviour, message)) Messages.Call(behaviour, message);
            }
        }

        internal static void RunCoroutines(Phase phase)
        {
            foreach (MonoBehaviour behaviour in all.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.coroutines.Count > 0).ToArray())
            {
                foreach (Coroutine coroutine in behaviour.coroutines.ToArray())
                {
                    if (!behaviour.destroyed && Coroutines.Ready(coroutine, phase)) Coroutines.Step(coroutine);
                }
            }
        }

        internal static void RunDestroys()
        {
            foreach ((Object target, float due) entry in pendingDestroys.ToArray())
            {
                if (entry.due > Time.time) continue;
                pendingDestroys.Remove(entry);
                DestroyNow(entry.target);
            }
        }

        internal static void UnloadScene(SceneData scene)
        {
            foreach (GameObject root in all.Where(g => g.sceneData == scene && g.transform.parent == null).ToArray()) DestroyNow(root);
            scene.isLoaded = false;
            scenes.Remove(scene);
            if (activeScene == scene) activeScene = scenes.FirstOrDefault();
        }

        internal static void Reset()
        {
            foreach (SceneData scene in scenes.ToArray()) UnloadScene(scene);
            if (dontDestroyScene != null)
            {
                foreach (GameObject root in all.Where(g => g.sceneData == dontDestroyScene && g.transform.parent == null).ToArray()) DestroyNow(root);
            }
            foreach (ScriptableObject asset in assets.ToArray()) DestroyNow(asset);
            all.Clear();
            assets.Clear();
            pendingStarts.Clear();
            pendingDestroys.Clear();
            deferred.Clear();
            prefabDepth = 0;
            loadingScene = null;
            var untitled = new SceneData("Untitled", -1) { isLoaded = true };
            scenes.Add(untitled);
            activeScene = untitled;
        }
    }
}
