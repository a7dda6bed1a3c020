// Stand-in for Unity's player loop (engine not available here): the frame loop the host and tests drive.
// Each frame: time advances one fixed step; pending scene load; Start; Update; coroutines; Animators;
// LateUpdate; end-of-frame destruction. Nothing waits in real time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        // The game runs at ApplicationMain.TargetFrameRate (45 frames a second).
        public const float FrameStep = 1f / 45f;

        // Builds the root objects of a scene by its name; called by Application.LoadLevelAsync.
        public static Action<string> SceneLoader;

        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<Animator> s_animators = new List<Animator>();
        private static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> s_sceneLoads = new List<KeyValuePair<string, AsyncOperation>>();
        private static int s_deferAwake;

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        // Runs as many frames as the given seconds of unscaled time take.
        public static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Ceiling(seconds / FrameStep - 0.0001));
        }

        public static void RunFrame()
        {
            Time.Advance(FrameStep);
            LoadPendingScenes();
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_enabledState && !mb.m_started && !mb.m_destroyed)
                {
                    mb.m_started = true;
                    if (Messages.Call(mb, "Start") is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
                }
            }
            CallEach("Update");
            Coroutine.RunFrame();
            foreach (Animator animator in s_animators.ToArray())
            {
                if (animator.m_enabledState && !animator.m_destroyed) animator.Tick(Time.deltaTime);
            }
            CallEach("LateUpdate");
            FlushDestroyQueue();
        }

        private static void CallEach(string message)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_enabledState && mb.m_started && !mb.m_destroyed) Messages.Call(mb, message);
            }
        }

        // Builds scene objects with their Awake/OnEnable held back until the whole scene exists, as a scene load does.
        public static void BuildScene(Action build)
        {
            s_deferAwake++;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_deferAwake--;
            }
            if (s_deferAwake == 0)
            {
                foreach (GameObject go in s_objects.ToArray()) RefreshComponents(go);
            }
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_awoken && !mb.m_destroyed && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnApplicationPause", paused);
            }
        }

        public static void SendApplicationQuit()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_awoken && !mb.m_destroyed && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnApplicationQuit");
            }
        }

        // The root objects of the scene (loaded prefabs excluded).
        public static GameObject[] GetRootGameObjects()
        {
            return s_objects.Where(go => go.m_transform.m_parent == null && !go.m_asset).ToArray();
        }

        // Destroys everything and clears the engine's state for a fresh run.
        public static void Reset()
        {
            // The last run ends as an app ends: its objects get OnDisable and OnDestroy (where the game leaves its static events).
            foreach (GameObject go in GetRootGameObjects()) DestroyNow(go, true);
            foreach (GameObject go in s_objects.ToArray())
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components) c.m_destroyed = true;
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_animators.Clear();
            s_destroyQueue.Clear();
            s_sceneLoads.Clear();
            s_deferAwake = 0;
            Coroutine.Clear();
            Time.Reset();
            Resources.Clear();
            PlayerPrefs.Clear();
            Caching.ClearCache();
            Application.ResetState();
            Purchasing.StandardPurchasingModule.TakePaidReceipt();
            Debug.ResetCounts();
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            return s_objects.ToArray();
        }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return go.m_transform;
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (go.FindComponent(require.m_Type0) == null) AddComponent(go, require.m_Type0);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (go.m_placeholder) Placeholder.Fill(c);
            Refresh(c);
            return c;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_gameObject = go;
            go.m_components.Add(c);
            if (c is MonoBehaviour mb) s_behaviours.Add(mb);
            if (c is Animator animator) s_animators.Add(animator);
        }

        // Brings a component's Awake/OnEnable/OnDisable up to date with its object's state.
        internal static void Refresh(Component c)
        {
            if (c.m_destroyed || s_deferAwake > 0) return;
            bool active = c.m_gameObject.activeInHierarchy;
            if (active && !c.m_awoken)
            {
                c.m_awoken = true;
                c.EngineAwake();
                if (c.m_destroyed) return;
                active = c.m_gameObject.activeInHierarchy;
            }
            bool on = active && c.m_awoken && c.EnabledFlag;
            if (on != c.m_enabledState)
            {
                c.m_enabledState = on;
                if (on) c.EngineEnable();
                else c.EngineDisable();
            }
            if (!active && c is MonoBehaviour mb) Coroutine.Stop(mb, co => true);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (s_deferAwake > 0) return;
            RefreshComponents(go);
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                RefreshTree(child.m_gameObject);
            }
        }

        private static void RefreshComponents(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray()) Refresh(c);
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!Object.IsDead(obj) && !s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
        }

        private static void FlushDestroyQueue()
        {
            while (s_destroyQueue.Count > 0)
            {
                Object obj = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(obj, true);
            }
        }

        internal static void DestroyNow(Object obj, bool callbacks)
        {
            if (Object.IsDead(obj)) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.m_transform.m_children.ToArray()) DestroyNow(child.m_gameObject, callbacks);
                foreach (Component c in go.m_components.ToArray())
                {
                    if (!(c is Transform)) DestroyComponent(c, callbacks);
                }
                go.m_transform.Attach(null);
                go.m_transform.m_destroyed = true;
                go.m_destroyed = true;
                s_objects.Remove(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, callbacks);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        private static void DestroyComponent(Component c, bool callbacks)
        {
            if (c.m_enabledState)
            {
                c.m_enabledState = false;
                if (callbacks) c.EngineDisable();
            }
            if (c is MonoBehaviour mb) Coroutine.Stop(mb, co => true);
            if (c.m_awoken && callbacks) c.EngineDestroy();
            c.m_destroyed = true;
            c.m_gameObject.m_components.Remove(c);
            if (c is MonoBehaviour b) s_behaviours.Remove(b);
            if (c is Animator a) s_animators.Remove(a);
        }

        internal static AsyncOperation RequestSceneLoad(string sceneName)
        {
            var op = new AsyncOperation { progress = 0.9f };
            s_sceneLoads.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        // A requested scene replaces the current one at the start of the next frame.
        private static void LoadPendingScenes()
        {
            while (s_sceneLoads.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> load = s_sceneLoads[0];
                s_sceneLoads.RemoveAt(0);
                foreach (GameObject root in GetRootGameObjects())
                {
                    if (!root.m_dontDestroyOnLoad) DestroyNow(root, true);
                }
                BuildScene(() => SceneLoader?.Invoke(load.Key));
                load.Value.progress = 1f;
                load.Value.isDone = true;
            }
        }
    }
}
