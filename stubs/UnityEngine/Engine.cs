// Stand-in for Unity's engine, not Unity itself: the host's side of it, the loaded scene and the player loop.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// The host's builders of the scenes, by build index.
        /// </summary>
        public static readonly Dictionary<int, System.Action> scenes = new Dictionary<int, System.Action>();

        /// <summary>
        /// The objects of the loaded scene; prefabs stand outside it.
        /// </summary>
        public static readonly List<GameObject> scene = new List<GameObject>();

        public static int sceneIndex { get; private set; } = -1;

        internal static int? sceneToLoad;
        internal static readonly HashSet<GameObject> destroyed = new HashSet<GameObject>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        /// <summary>
        /// Every scene object goes, and the builder of the build index makes the new scene.
        /// </summary>
        public static void Load(int buildIndex)
        {
            scene.Clear();
            destroyed.Clear();
            started.Clear();
            sceneToLoad = null;
            sceneIndex = buildIndex;
            scenes[buildIndex]();
        }

        /// <summary>
        /// One frame: time and input advance, Start runs on the new behaviours, then physics, then
        /// Update on the enabled ones; what was destroyed goes and a scene asked for is loaded.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.NextFrame();
            foreach (var behaviour in Components<MonoBehaviour>().Where(started.Add))
            {
                Call(behaviour, "Start");
            }
            var colliders = Components<Collider>();
            foreach (var body in Components<Rigidbody>())
            {
                body.Step(deltaTime, colliders);
            }
            foreach (var behaviour in Components<MonoBehaviour>().Where(b => b.enabled))
            {
                Call(behaviour, "Update");
            }
            scene.RemoveAll(destroyed.Contains);
            destroyed.Clear();
            if (sceneToLoad != null)
            {
                Load(sceneToLoad.Value);
            }
        }

        internal static void Send(GameObject gameObject, string method, object argument)
        {
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>())
            {
                Call(behaviour, method, argument);
            }
        }

        private static List<T> Components<T>()
        {
            return scene.SelectMany(o => o.components.OfType<T>()).ToList();
        }

        /// <summary>
        /// Calls the script's method by name, private or public, as Unity does.
        /// </summary>
        private static void Call(MonoBehaviour behaviour, string method, params object[] arguments)
        {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }
    }
}
