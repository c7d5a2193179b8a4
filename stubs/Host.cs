// Stand-in for Unity's player loop and scene loading: the engine's own part, which the start and
// the tests drive. Host is not a Unity name. Each frame: Awake, Start, Update, coroutines and
// Invoke timers, LateUpdate, then the frame's Destroy and LoadScene calls take effect.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        // The builder of each build index's scene, registered by the start.
        public static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        public static List<GameObject> roots = new List<GameObject>();
        public static int scene = -1;
        public static bool quitRequested;
        internal static double time;
        internal static int frameCount;
        internal static int sceneToLoad = -1;
        internal static List<GameObject> destroyed = new List<GameObject>();

        // The open scene's objects go, and the scene registered for that index is built.
        public static void Open(int index)
        {
            foreach (GameObject root in roots.ToArray())
                Remove(root);
            destroyed.Clear();
            sceneToLoad = -1;
            scene = index;
            scenes[index]();
        }

        public static void RunFrame(float deltaTime)
        {
            frameCount++;
            time += deltaTime;
            Time.deltaTime = deltaTime;
            List<MonoBehaviour> behaviours = All().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<MonoBehaviour>()).ToList();
            Each(behaviours, b => { if (!b.awake) { b.awake = true; Call(b, "Awake"); } });
            Each(behaviours, b => { if (!b.started) { b.started = true; Call(b, "Start"); } });
            Each(behaviours, b => Call(b, "Update"));
            Each(behaviours, b =>
            {
                foreach (Routine routine in b.routines.ToArray())
                {
                    if (b.routines.Contains(routine) && Ready(routine))
                        Resume(b, routine);
                }
                foreach (KeyValuePair<double, string> invoke in b.invokes.ToArray())
                {
                    if (time >= invoke.Key)
                    {
                        b.invokes.Remove(invoke);
                        Call(b, invoke.Value);
                    }
                }
            });
            Each(behaviours, b => Call(b, "LateUpdate"));
            foreach (GameObject go in destroyed.ToArray())
                Remove(go);
            destroyed.Clear();
            if (sceneToLoad >= 0)
                Open(sceneToLoad);
        }

        // Every object of the open scene, inactive ones too, parents before their children.
        public static List<GameObject> All()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in roots.ToArray())
                Collect(root.transform, all);
            return all;
        }

        internal static void Resume(MonoBehaviour behaviour, Routine routine)
        {
            if (!routine.enumerator.MoveNext())
            {
                behaviour.routines.Remove(routine);
                return;
            }
            routine.frame = frameCount;
            routine.since = time;
        }

        internal static void Detach(GameObject go)
        {
            if (go.transform.parent != null)
                go.transform.parent.children.Remove(go.transform);
            else
                roots.Remove(go);
        }

        static bool Ready(Routine routine)
        {
            if (routine.frame >= frameCount)
                return false;
            object wait = routine.enumerator.Current;
            if (wait is WaitForSeconds)
                return time >= routine.since + ((WaitForSeconds)wait).seconds;
            if (wait is WaitUntil)
                return ((WaitUntil)wait).predicate();
            return true;
        }

        static void Each(List<MonoBehaviour> behaviours, Action<MonoBehaviour> step)
        {
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.gameObject.activeInHierarchy)
                    step(b);
            }
        }

        static void Remove(GameObject go)
        {
            foreach (GameObject gone in Collect(go.transform, new List<GameObject>()))
            {
                foreach (MonoBehaviour b in gone.GetComponents<MonoBehaviour>())
                {
                    if (b.awake)
                        Call(b, "OnDestroy");
                }
            }
            Detach(go);
        }

        static List<GameObject> Collect(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            foreach (Transform child in t)
                Collect(child, all);
            return all;
        }

        // Lifecycle methods are found by name, private ones too; a script's exception goes through.
        static void Call(MonoBehaviour b, string method)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null)
                m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Takes effect at the end of the frame.
        public static void LoadScene(int sceneBuildIndex)
        {
            Host.sceneToLoad = sceneBuildIndex;
        }
    }
}
