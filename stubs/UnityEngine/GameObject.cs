// A stand-in for the Unity engine: the scene's objects and their components, as the scripts and
// the engine's part (example/, tests/) use them. Not the engine; nothing is drawn.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        static readonly List<GameObject> made = new List<GameObject>();
        readonly List<Component> components = new List<Component>();

        public string name;
        public readonly Transform transform = new Transform();

        public GameObject(string name)
        {
            this.name = name;
            made.Add(this);
        }

        // The newest object of that name, so that a scene made anew hides the one made before it.
        public static GameObject Find(string name) => made.FindLast(o => o.name == name);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => (T)components.Find(c => c is T);

        // Calls the method of that name, private ones too, on each script of the object.
        public void SendMessage(string methodName)
        {
            foreach (var component in components)
            {
                component.GetType()
                    .GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(component, null);
            }
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component
    {
    }

    public class Light : Component
    {
        public float intensity = 1;
        public Color color = Color.white;
    }

    // Objects stand unrotated, so a move in local space is the same move in the world.
    public class Transform
    {
        public Vector3 position;

        public void Translate(Vector3 translation) => Translate(translation.x, translation.y, translation.z);

        public void Translate(float x, float y, float z) =>
            position = new Vector3(position.x + x, position.y + y, position.z + z);
    }
}
