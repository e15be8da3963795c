// Stand-in for Unity's engine, not Unity itself: the objects of a scene, their components and transforms.
using System.Collections.Generic;
using System.Linq;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies the original (a prefab or a scene object) into the scene, with its transform, tag,
        /// name and components.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.components.Clear();
            foreach (var component in original.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            return copy;
        }

        /// <summary>
        /// The object leaves the scene at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject gameObject)
        {
            Engine.destroyed.Add(gameObject);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";

        /// <summary>
        /// The Transform comes first.
        /// </summary>
        internal readonly List<Component> components = new List<Component>();

        /// <summary>
        /// A new object stands in the loaded scene; the host keeps a prefab out of Engine.scene.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public enum Space
    {
        World
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal Numerics.Quaternion rotation = Numerics.Quaternion.Identity;

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + translation;
        }

        /// <summary>
        /// Turns about the world's axes by Euler angles in degrees: z first, then x, then y.
        /// </summary>
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            const float radians = (float)System.Math.PI / 180;
            var turn = Numerics.Quaternion.CreateFromYawPitchRoll(eulers.y * radians, eulers.x * radians, eulers.z * radians);
            rotation = Numerics.Quaternion.Concatenate(rotation, turn);
        }
    }
}
