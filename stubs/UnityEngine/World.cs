// Stand-in for the Unity engine (the scene): the registry of live GameObjects, behaviours and
// coroutines that the frame loop walks, deferred destruction and the reflection calls of the
// lifecycle messages (Awake, OnEnable, Start, Update, ...).
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Holds the live objects, behaviours and coroutines that RunFrame walks each frame: pending
    /// Start calls, then Update, one coroutine pass, LateUpdate, and last the Destroy calls queued
    /// by ScheduleDestroy, which run OnDisable on a whole hierarchy before any OnDestroy.
    /// </summary>
    internal static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static int activationSuspended;

        internal static int frameCount;
        internal static double time;

        internal static bool ActivationSuspended
        {
            get { return activationSuspended > 0; }
        }

        internal static void SuspendActivation()
        {
            activationSuspended++;
        }

        internal static void ResumeActivation()
        {
            activationSuspended--;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void RegisterBehaviour(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive = false)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy && !includeInactive)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (type.IsInstanceOfType(c) && c.IsAlive())
                    {
                        yield return c;
                    }
                }
            }
        }

        // Root objects in sibling order.
        internal static List<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in objects)
            {
                if (go.transform.parent == null)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }

        internal static void MoveToEnd(GameObject go)
        {
            if (objects.Remove(go))
            {
                objects.Add(go);
            }
        }

        // Re-evaluates the lifecycle of every behaviour in the hierarchy under go (parents first).
        internal static void RefreshHierarchy(GameObject go)
        {
            if (ActivationSuspended)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour behaviour = c as MonoBehaviour;
                if (behaviour != null)
                {
                    behaviour.RefreshLifecycle();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshHierarchy(child.gameObject);
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            pendingDestroys.Add(obj);
        }

        // Carries out the Destroy calls made so far (at the end of the current task).
        internal static void ProcessPendingDestroys()
        {
            if (pendingDestroys.Count == 0)
            {
                return;
            }
            List<Object> due = new List<Object>(pendingDestroys);
            pendingDestroys.Clear();
            foreach (Object obj in due)
            {
                if (obj)
                {
                    DestroyNow(obj);
                }
            }
        }

        private static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                DestroyComponent(component);
                return;
            }
            obj.isDestroyed = true;
        }

        private static void DestroyComponent(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                if (behaviour.liveEnabled)
                {
                    behaviour.liveEnabled = false;
                    Lifecycle.Call(behaviour, "OnDisable");
                }
                behaviour.StopAllCoroutines();
                if (behaviour.awakeCalled)
                {
                    Lifecycle.Call(behaviour, "OnDestroy");
                }
                behaviours.Remove(behaviour);
            }
            component.isDestroyed = true;
            component.gameObject.components.Remove(component);
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            CollectHierarchy(go, all);
            foreach (GameObject each in all)
            {
                foreach (Component c in each.components.ToArray())
                {
                    MonoBehaviour behaviour = c as MonoBehaviour;
                    if (behaviour != null && behaviour.liveEnabled)
                    {
                        behaviour.liveEnabled = false;
                        Lifecycle.Call(behaviour, "OnDisable");
                    }
                }
            }
            foreach (GameObject each in all)
            {
                foreach (Component c in each.components.ToArray())
                {
                    MonoBehaviour behaviour = c as MonoBehaviour;
                    if (behaviour != null)
                    {
                        behaviour.StopAllCoroutines();
                        if (behaviour.awakeCalled)
                        {
                            Lifecycle.Call(behaviour, "OnDestroy");
                        }
                        behaviours.Remove(behaviour);
                    }
                }
            }
            Transform parent = go.transform.parent;
            if (parent != null)
            {
                parent.children.Remove(go.transform);
            }
            foreach (GameObject each in all)
            {
                foreach (Component c in each.components)
                {
                    c.isDestroyed = true;
                }
                each.isDestroyed = true;
                objects.Remove(each);
            }
        }

        private static void CollectHierarchy(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children)
            {
                CollectHierarchy(child.gameObject, into);
            }
        }

        // Destroys every object in the world (used by EngineLoop.Reset).
        internal static void DestroyAll()
        {
            // Objects made while others are destroyed (OnDisable/OnDestroy) go too.
            while (objects.Count > 0)
            {
                foreach (GameObject root in Roots().ToList())
                {
                    DestroyGameObject(root);
                }
                objects.RemoveAll(each => each.isDestroyed);
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            frameCount = 0;
            time = 0;
        }

        // One frame: Start, Update, coroutines, LateUpdate.
        internal static void RunFrame()
        {
            frameCount++;
            // Time advances by a fixed EngineLoop.FrameTime per frame in this stub, unlike Unity,
            // where Time.time follows the real duration of each frame.
            time = frameCount * (double)EngineLoop.FrameTime;
            Input.BeginFrame();

            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.liveEnabled && !b.startCalled && b.IsAlive())
                {
                    b.startCalled = true;
                    Lifecycle.Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.liveEnabled && b.startCalled && b.IsAlive())
                {
                    Lifecycle.Call(b, "Update");
                }
            }
            ResumeCoroutines();
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.liveEnabled && b.startCalled && b.IsAlive())
                {
                    Lifecycle.Call(b, "LateUpdate");
                }
            }
            ProcessPendingDestroys();
        }

        private static void ResumeCoroutines()
        {
            coroutines.RemoveAll(c => c.finished);
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.owner.IsAlive())
                {
                    c.Stop();
                    continue;
                }
                if (c.IsReady())
                {
                    c.Advance();
                }
            }
            coroutines.RemoveAll(c => c.finished);
        }
    }

    // Calls lifecycle messages by reflection, as the engine does, logging what they throw.
    internal static class Lifecycle
    {
        private static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo Find(Type type, string methodName)
        {
            string key = type.AssemblyQualifiedName + ":" + methodName;
            MethodInfo found;
            if (cache.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            cache[key] = found;
            return found;
        }

        internal static void Call(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = Find(behaviour.GetType(), methodName);
            if (method == null)
            {
                return;
            }
            object result;
            try
            {
                result = method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null && behaviour.IsAlive() && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.StartCoroutine(routine);
            }
        }
    }
}
