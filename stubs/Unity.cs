// Stand-in for Unity: objects and components, the scene, Addressables and the networking flag.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Only a null check here, where Unity also treats a destroyed object as false.
        /// </summary>
        public static implicit operator bool(Object o) => (object)o != null;

        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            original.components.ForEach(c => copy.Attach((Component)c.MemberwiseClone()));
            GameObject.scene.Add(copy);
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.scene.SelectMany(o => o.components).OfType<T>().ToArray();

        /// <summary>
        /// Removes the object and sends OnDestroy at once, where Unity waits until the end of the
        /// frame.
        /// </summary>
        public static void Destroy(GameObject gameObject)
        {
            GameObject.scene.Remove(gameObject);
            gameObject.components.ForEach(c => c.Send("OnDestroy"));
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name) => this.name = name;

        public static void ClearScene() => scene.Clear();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            component.Send("Awake");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class MonoBehaviour : Component { }

    public class ScriptableObject : Object { }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        public static bool active;
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static readonly Dictionary<object, object> assets = new Dictionary<object, object>();

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            assets.TryGetValue(key, out object asset);
            return new AsyncOperationHandle<T> { result = (T)asset };
        }
    }

    public class AsyncOperationHandle<T>
    {
        internal T result;

        public T WaitForCompletion() => result;
    }
}
