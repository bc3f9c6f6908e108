// Stand-in for the Unity engine (Resources and prefab instantiation): Load<GameObject> hands out
// a prefab template (prefabs are engine assets and are not written); instantiating it builds a
// GameObject holding the MonoBehaviour named by the path's last segment, with every serialized
// field of a component or GameObject type filled by a new child object, before Awake.
// Load<Sprite>/Load<Texture2D> decode image files under EngineLoop.ResourcesRoot.
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        internal static void ClearCache()
        {
            prefabs.Clear();
        }

        public static T Load<T>(string path) where T : Object
        {
            Type type = typeof(T);
            if (type == typeof(GameObject))
            {
                return (T)(Object)LoadPrefab(path);
            }
            if (type == typeof(Sprite))
            {
                Texture2D texture = LoadTexture(path);
                return texture == null ? null : (T)(Object)Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            if (type == typeof(Texture2D))
            {
                return (T)(Object)LoadTexture(path);
            }
            if (type == typeof(Object))
            {
                return (T)Load(path);
            }
            return null;
        }

        public static Object Load(string path)
        {
            Texture2D texture = LoadTexture(path);
            if (texture != null)
            {
                return texture;
            }
            return LoadPrefab(path);
        }

        private static GameObject LoadPrefab(string path)
        {
            GameObject template;
            if (!prefabs.TryGetValue(path, out template))
            {
                template = new GameObject(Prefabs.LastSegment(path), path);
                prefabs[path] = template;
            }
            return template;
        }

        private static Texture2D LoadTexture(string path)
        {
            string basePath = Path.Combine(EngineLoop.ResourcesRoot, path);
            foreach (string extension in imageExtensions)
            {
                if (File.Exists(basePath + extension))
                {
                    Texture2D texture = new Texture2D(2, 2);
                    if (!texture.LoadImage(File.ReadAllBytes(basePath + extension)))
                    {
                        return null;
                    }
                    texture.name = Prefabs.LastSegment(path);
                    return texture;
                }
            }
            return null;
        }
    }

    internal static class Prefabs
    {
        private const int MaxDepth = 4;
        private static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

        internal static string LastSegment(string path)
        {
            string[] parts = path.Split('/', '\\');
            return parts[parts.Length - 1];
        }

        internal static GameObject InstantiateGameObject(GameObject original)
        {
            GameObject copy;
            World.SuspendActivation();
            try
            {
                if (original.prefabPath != null)
                {
                    copy = BuildPrefab(original.prefabPath);
                }
                else
                {
                    copy = CloneLive(original);
                }
            }
            finally
            {
                World.ResumeActivation();
            }
            if (!World.ActivationSuspended)
            {
                World.RefreshHierarchy(copy);
            }
            return copy;
        }

        private static GameObject BuildPrefab(string path)
        {
            string typeName = LastSegment(path);
            GameObject go = new GameObject(typeName, typeof(RectTransform));
            Type type = FindBehaviourType(typeName);
            if (type != null)
            {
                Component component = go.AddComponent(type);
                FillFields(component, 1);
            }
            return go;
        }

        // A new object with the same components and children; field values are not copied.
        private static GameObject CloneLive(GameObject original)
        {
            GameObject copy = new GameObject(original.name + "(Clone)", original.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components)
            {
                if (!(c is Transform))
                {
                    copy.AddComponent(c.GetType());
                }
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childCopy = CloneLive(child.gameObject);
                childCopy.name = child.gameObject.name;
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.SetActive(child.gameObject.activeSelf);
            }
            copy.SetActive(original.activeSelf);
            return copy;
        }

        // Fills each serialized field of a component or GameObject type that is still null with a
        // new child object named after the field; arrays and lists get empty ones.
        private static void FillFields(Component owner, int depth)
        {
            foreach (FieldInfo field in SerializedFields(owner.GetType()))
            {
                if (field.GetValue(owner) != null)
                {
                    continue;
                }
                Type fieldType = field.FieldType;
                if (fieldType == typeof(GameObject))
                {
                    if (depth <= MaxDepth)
                    {
                        field.SetValue(owner, NewChild(owner, field.Name));
                    }
                }
                else if (typeof(Component).IsAssignableFrom(fieldType))
                {
                    // An abstract field type (TMP_Text) gets the first concrete type of its kind.
                    if (fieldType.IsAbstract)
                    {
                        fieldType = fieldType.Assembly.GetTypes().FirstOrDefault(t => fieldType.IsAssignableFrom(t) && !t.IsAbstract);
                    }
                    if (depth <= MaxDepth && fieldType != null)
                    {
                        GameObject child = NewChild(owner, field.Name);
                        Component component = typeof(Transform).IsAssignableFrom(fieldType) ? child.transform : child.AddComponent(fieldType);
                        field.SetValue(owner, component);
                        if (component != null && !(component is Transform))
                        {
                            FillFields(component, depth + 1);
                        }
                    }
                }
                else if (fieldType.IsArray)
                {
                    field.SetValue(owner, Array.CreateInstance(fieldType.GetElementType(), 0));
                }
                else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(owner, Activator.CreateInstance(fieldType));
                }
            }
        }

        private static GameObject NewChild(Component owner, string name)
        {
            GameObject child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(owner.transform, false);
            return child;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("TMPro")))
                {
                    break;
                }
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                    {
                        fields.Add(field);
                    }
                }
            }
            return fields;
        }

        // The MonoBehaviour type with this simple name: app types first, then the stand-ins.
        internal static Type FindBehaviourType(string name)
        {
            Type found;
            if (typesByName.TryGetValue(name, out found))
            {
                return found;
            }
            List<Assembly> assemblies = new List<Assembly>();
            assemblies.Add(typeof(GameObject).Assembly);
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null && !assemblies.Contains(entry))
            {
                assemblies.Add(entry);
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assemblies.Contains(assembly))
                {
                    assemblies.Add(assembly);
                }
            }
            Type stubMatch = null;
            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t == null || t.Name != name || t.IsAbstract || t.IsGenericTypeDefinition || !typeof(MonoBehaviour).IsAssignableFrom(t))
                    {
                        continue;
                    }
                    if (IsStandIn(t))
                    {
                        stubMatch = stubMatch ?? t;
                        continue;
                    }
                    found = t;
                    break;
                }
                if (found != null)
                {
                    break;
                }
            }
            found = found ?? stubMatch;
            typesByName[name] = found;
            return found;
        }

        private static bool IsStandIn(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro");
        }
    }
}
