// Stand-in for the engine (UnityEngine): scene objects, their components and the messages sent to them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            // Unlike Unity, only a GameObject can be cloned, and every instance field is copied,
            // private or not. References into the original's hierarchy are not redirected to the
            // copy.
            var copy = Clone((GameObject)original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        static GameObject Clone(GameObject original, Transform parent) {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.rotation = original.transform.rotation;
            copy.transform.localScale = original.transform.localScale;
            copy.SetActive(original.activeSelf);
            foreach (var component in original.components.Where(c => !(c is Transform))) {
                var type = component.GetType();
                var clone = (Component)Activator.CreateInstance(type, true);
                for (var t = type; t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType) {
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        field.SetValue(clone, field.GetValue(component));
                    }
                }
                copy.Add(clone);
            }
            foreach (Transform child in original.transform) {
                Clone(child.gameObject, copy.transform);
            }
            return copy;
        }

        public static void Destroy(GameObject obj, float seconds = 0f) {
            Engine.destroys.Add((obj, Time.timeSinceLevelLoad + seconds));
        }

        /// <summary>
        /// Empty: Unity keeps such an object through scene loads, and no scene is ever loaded here.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) {
        }
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        public string tag;

        public GameObject(string name) {
            this.name = name;
            transform = (Transform)Add(new Transform());
            Engine.scene.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public bool activeInHierarchy {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            // Only the flag changes; Unity would also send OnEnable or OnDisable.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new() {
            return (T)Add(new T());
        }

        internal Component Add(Component component) {
            component.gameObject = this;
            components.Add(component);
            // Awake is sent even to a component on an inactive object, whereas Unity waits until
            // that object is activated.
            Engine.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>() {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() {
            if (!activeInHierarchy) {
                return new T[0];
            }
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public void SendMessage(string methodName) {
            foreach (var component in components.ToList()) {
                Engine.Send(component, methodName);
            }
        }

        public static GameObject Find(string name) {
            // Unlike Unity, a path with slashes is not followed; only the whole name is matched.
            return Engine.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>() {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    public class MonoBehaviour : Component {
        internal bool started;
        readonly List<(string name, IEnumerator routine)> routines = new List<(string, IEnumerator)>();

        public void StartCoroutine(string methodName, object value) {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var routine = Waiting((IEnumerator)method.Invoke(this, new[] { value }));
            if (routine.MoveNext()) {
                routines.Add((methodName, routine));
            }
        }

        public void StopCoroutine(string methodName) {
            routines.RemoveAll(r => r.name == methodName);
        }

        static IEnumerator Waiting(IEnumerator routine) {
            while (routine.MoveNext()) {
                var wait = routine.Current as WaitForSeconds;
                // A routine started during Update that yields null resumes in the same frame's
                // RunRoutines, whereas Unity waits for the next frame.
                float until = Time.timeSinceLevelLoad + (wait == null ? 0f : wait.seconds);
                do {
                    yield return null;
                } while (Time.timeSinceLevelLoad < until);
            }
        }

        internal void RunRoutines() {
            foreach (var routine in routines.ToList()) {
                if (!routine.routine.MoveNext()) {
                    routines.Remove(routine);
                }
            }
        }
    }

    public class WaitForSeconds {
        public readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public class Transform : Component, IEnumerable {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Vector3 position {
            // Unlike Unity, the parent's rotation and scale play no part: the world position is
            // the sum of the local positions.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent {
            get { return parentTransform; }
            set {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Transform Find(string name) {
            return children.FirstOrDefault(c => c.gameObject.name == name);
        }

        public Transform FindChild(string name) {
            return Find(name);
        }

        public Transform GetChild(int index) {
            return children[index];
        }

        public IEnumerator GetEnumerator() {
            return children.ToList().GetEnumerator();
        }
    }

    public class Renderer : Component {
        public Material sharedMaterial;
    }

    public class TextMesh : Component {
        public string text;
    }

    public class AudioSource : Component {
        public readonly List<AudioClip> heard = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip) {
            heard.Add(clip);
        }
    }

    public class Material : Object {
    }

    public class AudioClip : Object {
    }

    public class TextAsset : Object {
        public string text;
    }
}
