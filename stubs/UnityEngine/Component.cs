// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, MonoBehaviour): components
// live on a GameObject; MonoBehaviour gets Awake/OnEnable/Start/Update/LateUpdate/OnDisable/
// OnDestroy called by reflection (private or public) and runs coroutines on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRef;

        /// <summary>
        /// A destroyed component still returns its GameObject here; Unity throws
        /// MissingReferenceException when the gameObject of a destroyed component is read.
        /// </summary>
        public GameObject gameObject
        {
            get { return gameObjectRef; }
        }

        public Transform transform
        {
            get { return gameObjectRef.transform; }
        }

        internal override string GetObjectName()
        {
            return gameObjectRef.name;
        }

        internal override void SetObjectName(string value)
        {
            gameObjectRef.name = value;
        }

        internal override bool IsAlive()
        {
            return !isDestroyed && gameObjectRef != null && !gameObjectRef.isDestroyed;
        }

        public T GetComponent<T>()
        {
            return gameObjectRef.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObjectRef.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObjectRef.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                OnEnabledChanged();
            }
        }

        internal virtual void OnEnabledChanged()
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakeCalled;
        internal bool startCalled;
        internal bool liveEnabled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal override void OnEnabledChanged()
        {
            RefreshLifecycle();
        }

        // Brings the lifecycle in line with the object's state: Awake once the object is active,
        // OnEnable/OnDisable as active-and-enabled changes; coroutines stop when inactive.
        internal void RefreshLifecycle()
        {
            if (!IsAlive())
            {
                return;
            }
            bool goActive = gameObjectRef.activeInHierarchy;
            if (goActive && !awakeCalled)
            {
                awakeCalled = true;
                Lifecycle.Call(this, "Awake");
                if (!IsAlive())
                {
                    return;
                }
                goActive = gameObjectRef.activeInHierarchy;
            }
            bool want = goActive && enabled;
            if (want && !liveEnabled)
            {
                liveEnabled = true;
                Lifecycle.Call(this, "OnEnable");
            }
            else if (!want && liveEnabled)
            {
                liveEnabled = false;
                Lifecycle.Call(this, "OnDisable");
            }
            if (!gameObjectRef.activeInHierarchy)
            {
                StopAllCoroutines();
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!IsAlive() || !gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            World.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                c.Stop();
            }
        }
    }
}
