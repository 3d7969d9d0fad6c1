// Stand-in for the Unity engine: objects, components, transforms, Instantiate and Destroy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Only this conversion treats a destroyed object as gone. Comparing it with null still
        /// finds it present, whereas Unity's overloaded == also calls a destroyed object equal to
        /// null.
        /// </summary>
        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        // Objects of active game objects, and their components, in creation order.
        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.all.Where(g => g.InPlay).SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().ToArray();

        public static GameObject Instantiate(GameObject original) =>
            Instantiate(original, original.transform.position, original.transform.rotation);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Copy(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays)
        {
            var copy = Copy(original);
            if (!worldPositionStays)
                copy.transform.Attach(parent);
            else
            {
                copy.transform.position = original.transform.position;
                copy.transform.rotation = original.transform.rotation;
                copy.transform.parent = parent;
            }
            return copy;
        }

        public static void Destroy(GameObject obj) => PlayerLoop.doomed.Add(obj);

        static GameObject Copy(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(original, map);
            copy.name += "(Clone)";
            // A field that points inside the copied hierarchy points at the copy.
            foreach (var made in map.Values.OfType<Component>())
                for (var type = made.GetType(); type != null; type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(made) is Object value && map.TryGetValue(value, out var moved))
                            field.SetValue(made, moved);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, active = original.active };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components.Skip(1))
            {
                // MemberwiseClone copies every field, private ones included, whereas Unity's
                // Instantiate copies only serialized fields and leaves the rest at their defaults.
                var clone = (Component)component.MemberwiseClone();
                if (clone is MonoBehaviour behaviour)
                    behaviour.started = false;
                copy.Add(clone);
                map[component] = clone;
            }
            foreach (var child in original.transform.children)
                CopyTree(child.gameObject, map).transform.Attach(copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform = new Transform();
        public string tag = "Untagged";
        public int layer;
        public bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Add(transform);
            all.Add(this);
        }

        internal bool InPlay => !destroyed && active && (transform.parent == null || transform.parent.gameObject.InPlay);

        internal void Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Searches inactive children too, where Unity's GetComponentInChildren skips inactive
        /// objects by default.
        /// </summary>
        public T GetComponentInChildren<T>() =>
            transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).Prepend(GetComponent<T>()).FirstOrDefault(c => c != null);

        public static GameObject Find(string name) => all.FirstOrDefault(g => g.InPlay && g.name == name);

        public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.InPlay && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public static void print(object message) => Debug.Log(message);
        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Resume(this, routine);
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // Parent scale is ignored both here and in the setter, where Unity's world position
            // includes it.
            get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform == null ? value : parentTransform.rotation.inverse * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : parentTransform.rotation.inverse * value;
        }

        // Setting the parent keeps the world pose.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 keptPosition = position;
                Quaternion keptRotation = rotation;
                Attach(value);
                position = keptPosition;
                rotation = keptRotation;
            }
        }

        internal void Attach(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 up => rotation * Vector3.up;
        /// <summary>
        /// Matches only a direct child's exact name, whereas Unity's Find also accepts a path
        /// through descendants.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            if (worldPosition != position)
                rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
        }
    }
}
