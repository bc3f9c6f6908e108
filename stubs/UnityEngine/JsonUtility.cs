// Stand-in for the Unity engine (UnityEngine.JsonUtility): JSON of an object's public and
// [SerializeField] instance fields only (no properties, no dictionaries), with Unity's rules
// (null strings written as "", null arrays/lists as [], nested classes only when [Serializable]),
// handed on to Newtonsoft.Json through a contract resolver.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            // Any value goes to Newtonsoft here, so a top-level array, list or primitive is
            // written as such, whereas Unity's JsonUtility handles only objects at the top level.
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        private sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                List<Type> chain = new List<Type>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                foreach (Type t in chain)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            continue;
                        }
                        if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                        {
                            continue;
                        }
                        if (IsSupported(field.FieldType, true))
                        {
                            members.Add(field);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.PropertyName = member.Name;
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                property.ObjectCreationHandling = ObjectCreationHandling.Replace;
                property.ValueProvider = new UnityValueProvider(property.ValueProvider, property.PropertyType);
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && contract.OverrideCreator == null)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            // The field types Unity's serializer writes.
            private static bool IsSupported(Type type, bool allowCollection)
            {
                if (type.IsPrimitive || type == typeof(string) || type.IsEnum)
                {
                    return type != typeof(IntPtr) && type != typeof(UIntPtr);
                }
                if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Quaternion)
                    || type == typeof(Color) || type == typeof(Color32) || type == typeof(Rect))
                {
                    return true;
                }
                if (type.IsArray)
                {
                    return allowCollection && type.GetArrayRank() == 1 && IsSupported(type.GetElementType(), false);
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return allowCollection && IsSupported(type.GetGenericArguments()[0], false);
                }
                // Fields referencing engine objects are left out entirely, whereas Unity's
                // JsonUtility writes them as an instanceID entry.
                if (typeof(Object).IsAssignableFrom(type))
                {
                    return false;
                }
                return !type.IsAbstract && !type.IsInterface && type.IsDefined(typeof(SerializableAttribute), false)
                    && !typeof(System.Collections.IEnumerable).IsAssignableFrom(type);
            }
        }

        // Writes null strings as "" and null arrays/lists as empty ones, as Unity does.
        private sealed class UnityValueProvider : IValueProvider
        {
            private readonly IValueProvider inner;
            private readonly Type type;

            public UnityValueProvider(IValueProvider inner, Type type)
            {
                this.inner = inner;
                this.type = type;
            }

            public object GetValue(object target)
            {
                object value = inner.GetValue(target);
                if (value != null)
                {
                    return value;
                }
                if (type == typeof(string))
                {
                    return "";
                }
                if (type.IsArray)
                {
                    return Array.CreateInstance(type.GetElementType(), 0);
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return Activator.CreateInstance(type);
                }
                // A null field of a [Serializable] class comes out as JSON null here; Unity's
                // serializer has no null for such fields and writes an object of default values
                // instead.
                return null;
            }

            public void SetValue(object target, object value)
            {
                inner.SetValue(target, value);
            }
        }
    }
}
