// Stand-in for the Unity engine (UnityEngine.GameObject): a named, activatable object in the
// world holding components; AddComponent runs the behaviour lifecycle, SetActive propagates
// OnEnable/OnDisable through the hierarchy, GetComponent* search it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private Transform transformComponent;
        private bool activeSelfValue = true;

        // Set on the templates that Resources.Load hands out for prefabs.
        internal string prefabPath;

        /// <summary>
        /// Prefab templates built here are not registered with World and have no component but
        /// their Transform.
        /// </summary>
        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Init(name, rect);
            World.Register(this);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                {
                    AddComponent(type);
                }
            }
        }

        // Objects that are not part of the world (prefab templates).
        internal GameObject(string name, string prefabPath)
        {
            Init(name, false);
            this.prefabPath = prefabPath;
        }

        private void Init(string name, bool rect)
        {
            this.name = name;
            transformComponent = rect ? new RectTransform() : new Transform();
            transformComponent.gameObjectRef = this;
            components.Add(transformComponent);
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        /// <summary>
        /// Any int is stored here, with none of the 0 to 31 range check that Unity applies to
        /// layer.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                // A destroyed object reads as inactive here, while Unity throws a
                // MissingReferenceException on access.
                if (!activeSelfValue || isDestroyed)
                {
                    return false;
                }
                Transform parent = transformComponent.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active
        {
            get { return activeSelf; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            // On a destroyed object this returns quietly, where Unity throws a
            // MissingReferenceException.
            if (activeSelfValue == value || isDestroyed)
            {
                return;
            }
            activeSelfValue = value;
            World.RefreshHierarchy(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                throw new ArgumentException("AddComponent asking for invalid type " + componentType.Name);
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transformComponent is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                    return transformComponent;
                }
                Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because it already has one.");
                return null;
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObjectRef = this;
            components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                World.RegisterBehaviour(behaviour);
                if (!World.ActivationSuspended)
                {
                    behaviour.RefreshLifecycle();
                }
            }
            return component;
        }

        private void ReplaceTransform(Transform replacement)
        {
            Transform old = transformComponent;
            replacement.gameObjectRef = this;
            replacement.CopyFrom(old);
            components[components.IndexOf(old)] = replacement;
            transformComponent = replacement;
            old.isDestroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && c.IsAlive())
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && c.IsAlive())
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T && c.IsAlive())
                {
                    found.Add((T)(object)c);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                CollectInChildren(child.gameObject, includeInactive, found);
            }
        }
    }
}
