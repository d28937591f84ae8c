// Stand-in for Unity's player loop (not Unity API): the frame runner that the Host program and the tests drive, the
// build list of scenes, and a full reset of the stand-in's world.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class StandIn
    {
        /// <summary>The length of one frame in seconds (Time.deltaTime is this times Time.timeScale).</summary>
        public static float FrameSeconds = 1f / 30f;

        /// <summary>The build list: index i builds the root objects of scene i.</summary>
        public static List<Action> BuildScenes = new List<Action>();

        /// <summary>What the scene and prefab files hold beyond blank references, by component type: run on each new component
        /// of a blank object (its base types' data first) once its references are filled, before its Awake.</summary>
        public static Dictionary<Type, Action<Component>> PrefabData = new Dictionary<Type, Action<Component>>();

        /// <summary>A new blank object (as a prefab's or scene's child): its components get their references filled.</summary>
        public static GameObject NewBlankObject(string name) { return new GameObject(name, true); }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        /// <summary>Raised once per frame after the coroutines and before LateUpdate (tweens and video players hook in here).</summary>
        public static event Action FrameUpdate;

        internal static bool s_BuildingScene;
        internal static int s_ActiveScene = -1;
        private static bool s_QuitNotified;
        private static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<KeyValuePair<int, AsyncOperation>> s_PendingLoads = new List<KeyValuePair<int, AsyncOperation>>();
        private static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();

        /// <summary>The scene's root objects, DontDestroyOnLoad ones included.</summary>
        public static IEnumerable<GameObject> RootObjects { get { return Lifecycle.Roots(); } }

        /// <summary>Holds the key down for the next frame: GetKeyDown and GetKey are true during it, GetKeyUp the frame after.</summary>
        public static void PressKey(KeyCode key) { Input.Press(key); }

        /// <summary>Runs one frame: Start, posted actions, FixedUpdate steps, Update, coroutines, FrameUpdate, LateUpdate, end-of-frame
        /// coroutines, destroys, scene loads; then advances Time. Objects made during the frame are started before the next Update pass.</summary>
        public static void RunFrame()
        {
            // as Unity's UnitySynchronizationContext: an await on the frame thread goes on there, at the next frame
            if (!(System.Threading.SynchronizationContext.Current is FrameContext))
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(new FrameContext());
            }
            Input.BeginFrame();
            Lifecycle.RunStarts();
            Action posted;
            while (s_Posted.TryDequeue(out posted)) posted();
            Lifecycle.RunStarts();
            Time.RunFixedSteps(() => { Lifecycle.RunUpdates("FixedUpdate"); Lifecycle.RunStarts(); });
            Lifecycle.RunUpdates("Update");
            Coroutines.RunFrame();
            Action frameUpdate = FrameUpdate;
            if (frameUpdate != null)
            {
                try { frameUpdate(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            Lifecycle.RunStarts();
            Lifecycle.RunUpdates("LateUpdate");
            Coroutines.RunEndOfFrame();
            RunDestroys();
            RunSceneLoads();
            if (QuitRequested && !s_QuitNotified)
            {
                s_QuitNotified = true;
                Lifecycle.CallAll("OnApplicationQuit");
            }
            Lifecycle.Compact();
            Time.Advance(FrameSeconds);
        }

        /// <summary>Destroys every object (DontDestroyOnLoad ones too) and clears the scene, time, input and the quit flag.</summary>
        public static void Reset()
        {
            Lifecycle.DestroyAll();
            Coroutines.Clear();
            s_PendingDestroys.Clear();
            s_PendingLoads.Clear();
            Action ignored;
            while (s_Posted.TryDequeue(out ignored)) { }
            Resources.Clear();
            Time.Reset();
            Input.Reset();
            QuitRequested = false;
            s_QuitNotified = false;
            s_BuildingScene = false;
            s_ActiveScene = -1;
        }

        private sealed class FrameContext : System.Threading.SynchronizationContext
        {
            public override void Post(System.Threading.SendOrPostCallback d, object state)
            {
                StandIn.Post(() =>
                {
                    try { d(state); }
                    catch (Exception e) { Debug.LogException(e); }
                });
            }
        }

        /// <summary>Runs an action on the frame thread at the start of the next frame.</summary>
        internal static void Post(Action action) { s_Posted.Enqueue(action); }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void RunDestroys()
        {
            List<KeyValuePair<Object, float>> due = s_PendingDestroys.FindAll(p => p.Value <= Time.time + 1e-6f);
            s_PendingDestroys.RemoveAll(p => p.Value <= Time.time + 1e-6f);
            foreach (KeyValuePair<Object, float> p in due) Lifecycle.DestroyNow(p.Key);
        }

        internal static AsyncOperation QueueSceneLoad(int index)
        {
            AsyncOperation op = new AsyncOperation();
            s_PendingLoads.Add(new KeyValuePair<int, AsyncOperation>(index, op));
            return op;
        }

        private static void RunSceneLoads()
        {
            while (s_PendingLoads.Count > 0)
            {
                KeyValuePair<int, AsyncOperation> load = s_PendingLoads[0];
                if (!load.Value.allowSceneActivation)
                {
                    load.Value.progress = 0.9f;
                    return;
                }
                s_PendingLoads.RemoveAt(0);
                LoadSceneNow(load.Key);
                load.Value.CompleteNow();
            }
        }

        private static void LoadSceneNow(int index)
        {
            foreach (GameObject root in Lifecycle.Roots())
            {
                if (!root.m_DontDestroy) Lifecycle.DestroyNow(root);
            }
            s_ActiveScene = index;
            List<GameObject> previous = Lifecycle.BeginHold();
            s_BuildingScene = true;
            try
            {
                BuildScenes[index]?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_BuildingScene = false;
                Lifecycle.EndHold(previous);
            }
        }
    }
}
