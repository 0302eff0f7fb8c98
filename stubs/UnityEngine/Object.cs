// Stand-in for the Unity engine (the host): the object model and the frame loop, with only what
// CalriZa's scripts call and what a host needs to run frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.all.Where(component => component.gameObject.activeInHierarchy).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<Component> all = new List<Component>();

        private readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            // The transform is not in the component list, so GetComponent<Transform>() gives null
            // in this stub, unlike Unity, which returns it.
            transform = new Transform { gameObject = this };
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            all.Add(component);
            if (activeInHierarchy)
                PlayerLoop.Awake(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        // As in Unity, a component on an inactive object wakes when its object first becomes active.
        public void SetActive(bool value)
        {
            active = value;
            foreach (var component in all.Where(component => component.gameObject.activeInHierarchy).ToArray())
                PlayerLoop.Awake(component);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            // No Awake runs on the new instance here, unlike Unity's CreateInstance.
            return new T();
        }
    }

    // Position in world space; a child keeps its offset from its parent.
    public class Transform : Component
    {
        public Transform parent;
        public Quaternion rotation;
        private Vector3 localPosition;

        /// <summary>
        /// Parent rotation and scale are ignored here, unlike Unity: world position is only the
        /// parent's position plus the offset.
        /// </summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
    }

    // The host's frame, as Unity runs it: Start once before the first Update, then Update of every
    // active behaviour, then LateUpdate. The scripts' magic methods are found by reflection.
    public static class PlayerLoop
    {
        public static void RunFrame()
        {
            foreach (var method in new[] { "Start", "Update", "LateUpdate" })
            {
                foreach (var behaviour in GameObject.all.OfType<MonoBehaviour>().ToArray())
                {
                    if (!behaviour.gameObject.activeInHierarchy)
                        continue;
                    if (!behaviour.started)
                    {
                        behaviour.started = true;
                        Call(behaviour, "Start");
                    }
                    if (method != "Start")
                        Call(behaviour, method);
                }
            }
            Input.EndFrame();
        }

        // Unloads the scene: every object is gone and no key is held.
        public static void Clear()
        {
            GameObject.all.Clear();
            Input.held.Clear();
            Input.EndFrame();
        }

        internal static void Awake(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        private static void Call(MonoBehaviour behaviour, string name)
        {
            var method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenu : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }
}
