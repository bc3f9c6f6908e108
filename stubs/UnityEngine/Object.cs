// Stand-in for the Unity engine (UnityEngine.Object): the base of every engine object, with
// Unity's "fake null" (a destroyed object compares equal to null and is false as a bool),
// Instantiate (prefab templates from Resources and live objects), Destroy and FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;

        private string objectName = "";
        private readonly int instanceId = nextInstanceId++;
        internal bool isDestroyed;

        public string name
        {
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        internal virtual string GetObjectName()
        {
            return objectName;
        }

        internal virtual void SetObjectName(string value)
        {
            objectName = value;
        }

        internal virtual bool IsAlive()
        {
            return !isDestroyed;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null)
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || !x.IsAlive();
            bool yNull = ReferenceEquals(y, null) || !y.IsAlive();
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && o.IsAlive();
        }

        public static Object Instantiate(Object original)
        {
            if (ReferenceEquals(original, null) || !original.IsAlive())
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            if (go != null)
            {
                return Prefabs.InstantiateGameObject(go);
            }
            Component component = original as Component;
            if (component != null)
            {
                GameObject copy = Prefabs.InstantiateGameObject(component.gameObject);
                return copy.GetComponent(component.GetType());
            }
            // Unity can also clone other objects, such as a ScriptableObject; in this stub
            // anything that is neither a GameObject nor a Component throws.
            throw new ArgumentException("Instantiate of " + original.GetType().Name + " is not supported by the stand-in.");
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                World.ScheduleDestroy(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // There is only one scene, so nothing is ever unloaded.
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in World.FindObjects(type))
            {
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in World.FindObjects(typeof(T), includeInactive))
            {
                found.Add((T)o);
            }
            return found.ToArray();
        }
    }
}
