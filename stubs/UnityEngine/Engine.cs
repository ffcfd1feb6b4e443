// Stand-in for the engine's frame loop, which a phone runs on the scene's behaviours. The host calls Frame for
// each frame, Broadcast for the system's messages, and Reset to start again from an empty scene.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        public static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<(GameObject obj, float at)> destroys = new List<(GameObject, float)>();
        public static bool running = true;

        public static void Frame(float deltaTime) {
            Time.deltaTime = deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Time.timeSinceLevelLoad += deltaTime;
            foreach (var behaviour in Behaviours().Where(b => !b.started)) {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            Broadcast("Update");
            foreach (var behaviour in Behaviours()) {
                behaviour.RunRoutines();
            }
            GUI.labels.Clear();
            // Unity may call OnGUI several times a frame; here it runs once, so the labels hold
            // exactly one frame's drawing.
            Broadcast("OnGUI");
            foreach (var due in destroys.Where(d => d.at <= Time.timeSinceLevelLoad).ToList()) {
                destroys.Remove(due);
                // Unlike Unity's Destroy, no OnDestroy message reaches the behaviours of the
                // removed objects.
                Remove(due.obj);
            }
            Input.touches = new Touch[0];
            Input.keyDown = KeyCode.None;
        }

        public static void Broadcast(string message, params object[] args) {
            foreach (var behaviour in Behaviours()) {
                Send(behaviour, message, args);
            }
        }

        public static void Reset() {
            scene.Clear();
            destroys.Clear();
            GUI.labels.Clear();
            Time.realtimeSinceStartup = Time.timeSinceLevelLoad = 0f;
            PlayerPrefs.Clear();
            running = true;
        }

        internal static void Send(Component component, string message, params object[] args) {
            var method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null && method.GetParameters().Length == args.Length) {
                method.Invoke(component, args);
            }
        }

        static List<MonoBehaviour> Behaviours() {
            return scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        static void Remove(GameObject obj) {
            obj.transform.parent = null;
            foreach (Transform child in obj.transform) {
                Remove(child.gameObject);
            }
            scene.Remove(obj);
        }
    }
}
