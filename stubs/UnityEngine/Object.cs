// Stand-in for Unity (the host engine, not rebuilt): its object model. GameObject keeps the list
// of live objects that the start's frame loop walks; AddComponent makes a component and calls its
// Awake at once, as Unity does. No renderer and no physics.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        /// <summary>Host side: set when a scene change drops the object; like Unity, it then equals null.</summary>
        public bool destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.destroyed;
            bool yNull = (object)y == null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.keepOnLoad = true;
        }
    }

    public class GameObject : Object
    {
        /// <summary>Host side: the live objects in the order they were made.</summary>
        public static readonly List<GameObject> alive = new List<GameObject>();
        public readonly List<Component> components = new List<Component>();
        /// <summary>Host side: set by DontDestroyOnLoad, kept across Application.LoadLevel.</summary>
        public bool keepOnLoad;
        public readonly Transform transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            alive.Add(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            MonoBehaviour.Call(c, "Awake");
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
    }

    public class Transform : Component
    {
    }

    public class Behaviour : Component
    {
    }

    public class Camera : Behaviour
    {
        public static Camera main = new Camera();
        public float orthographicSize;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Host side: Start has run.</summary>
        public bool started;

        /// <summary>
        /// Host side: calls a script's message method (Awake, Start, Update, OnGUI), private or
        /// not, as Unity does. An exception in the script is printed and the caller goes on.
        /// </summary>
        public static void Call(Component c, string message)
        {
            MethodInfo m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("Exception in " + c.GetType().Name + "." + message + ": " + e.InnerException);
            }
        }
    }
}
