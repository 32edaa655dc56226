// Stand-in for the Unity engine, not the engine itself: game objects, components and transforms,
// with only the members that the scripts call. There is no hierarchy: every object is a root
// object of the scene that was active when it was made.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class GameObject
    {
        readonly List<Component> components = new List<Component>();

        public GameObject()
        {
            transform = AddComponent<Transform>();
            SceneManager.GetActiveScene().rootObjects.Add(this);
        }

        public string name { get; set; } = "New Game Object";

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }

        public Vector3 localPosition { get => position; set => position = value; }

        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Quaternion localRotation { get; set; } = new Quaternion(0, 0, 0, 1);

        public Vector3 right => localRotation * new Vector3(1, 0, 0);

        public Vector3 forward => localRotation * new Vector3(0, 0, 1);

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
    }

    // Physics is not rebuilt: the controller moves its transform without collisions.
    public class CharacterController : Component
    {
        public void Move(Vector3 motion) => transform.position = transform.position + motion;
    }
}
