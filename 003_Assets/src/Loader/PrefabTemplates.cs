using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace VRMeeting
{
    // Builds the prefab templates in code: a plain GameObject with the named components, kept under an
    // inactive root so that the template itself never runs; its instances (Object.Instantiate) do.
    // Each serialized reference of a template's components is filled as the prefab asset would hold it: a
    // component field with a blank child carrying a component of the field's type (its own references filled
    // the same way, each type once per template), a GameObject field with a blank child, and a prefab field
    // with the template that PrefabFields names for it. Scene singletons (types with a static instance) are
    // never made part of a template.
    public static class PrefabTemplates
    {
        private static GameObject templatesRoot;
        private static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        private static Dictionary<string, Type> componentTypes;

        // The templates of prefab fields, by "ComponentType.fieldName": the template's components.
        public static readonly Dictionary<string, string[]> PrefabFields = new Dictionary<string, string[]>
        {
            // shared content in the room
            { "WhiteboardBoardHelper.pointPrefab", new[] { "WhiteboardCursorHelper" } },
            { "VisibleGroupDropDownList.dropDownItemObjTemplate", new[] { "GroupDropDownItem" } },
            { "PDSDraw3DDevice.optionMenuPrefab", new[] { "PDSDrawingOptionMenuController" } },
        };

        public static GameObject Get(string prefabKey, params string[] componentTypeNames)
        {
            GameObject template;
            if (templates.TryGetValue(prefabKey, out template) && template != null)
            {
                return template;
            }

            template = Create(prefabKey, componentTypeNames);
            templates[prefabKey] = template;
            return template;
        }

        public static void Clear()
        {
            foreach (KeyValuePair<string, GameObject> pair in templates)
            {
                if (pair.Value != null)
                {
                    UnityEngine.Object.Destroy(pair.Value);
                }
            }
            templates.Clear();
        }

        private static GameObject Create(string prefabKey, string[] componentTypeNames)
        {
            if (templatesRoot == null)
            {
                templatesRoot = new GameObject("PrefabTemplates");
                templatesRoot.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(templatesRoot);
            }

            string prefabName = prefabKey;
            int dot = prefabKey.LastIndexOf('.');
            if (dot >= 0)
            {
                prefabName = prefabKey.Substring(dot + 1);
            }

            GameObject template = new GameObject(prefabName);
            template.transform.SetParent(templatesRoot.transform, false);

            if (componentTypeNames != null)
            {
                for (int i = 0; i < componentTypeNames.Length; i++)
                {
                    Type componentType = FindComponentType(componentTypeNames[i]);
                    if (componentType == null)
                    {
                        Debug.LogWarning("[PrefabTemplates] " + prefabName + ": no component type " + componentTypeNames[i]);
                        continue;
                    }
                    if (template.GetComponent(componentType) == null)
                    {
                        template.AddComponent(componentType);
                    }
                }
                FillSerializedReferences(template);
            }
            return template;
        }

        // Fills the unset serialized references of the object's components, as a prefab or scene holds them.
        public static void FillSerializedReferences(GameObject root)
        {
            var made = new Dictionary<Type, Component>();
            foreach (Component component in root.GetComponents<Component>())
            {
                made[component.GetType()] = component;
            }
            foreach (Component component in root.GetComponents<Component>())
            {
                Fill(component, root.transform, made);
            }
        }

        private static void Fill(Component component, Transform root, Dictionary<Type, Component> made)
        {
            if (component is Transform)
            {
                return;
            }
            for (Type type = component.GetType(); type != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized || !field.IsPublic && !field.IsDefined(typeof(SerializeField), true)
                        || field.GetValue(component) as UnityEngine.Object != null)
                    {
                        continue;
                    }
                    string[] prefabComponents;
                    if (field.FieldType == typeof(GameObject) && PrefabFields.TryGetValue(type.Name + "." + field.Name, out prefabComponents)
                        && field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        // a template object inside the prefab, inactive, that the code clones beside it
                        GameObject inner = Child(root, field.Name);
                        inner.SetActive(false);
                        foreach (string name in prefabComponents)
                        {
                            inner.AddComponent(FindComponentType(name));
                        }
                        FillSerializedReferences(inner);
                        field.SetValue(component, inner);
                    }
                    else if (field.FieldType == typeof(GameObject) && PrefabFields.TryGetValue(type.Name + "." + field.Name, out prefabComponents))
                    {
                        field.SetValue(component, Get(type.Name + "." + field.Name, prefabComponents));
                    }
                    else if (field.FieldType == typeof(GameObject) && field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        field.SetValue(component, Child(root, field.Name));
                    }
                    else if (field.FieldType.IsArray && ((field.GetValue(component) as Array)?.Length ?? 0) == 0 && IsFillable(field.FieldType.GetElementType()))
                    {
                        // a list of components: one blank element
                        Array list = Array.CreateInstance(field.FieldType.GetElementType(), 1);
                        list.SetValue(Made(field.FieldType.GetElementType(), field.Name, root, made), 0);
                        field.SetValue(component, list);
                    }
                    else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract
                        && field.FieldType != typeof(Component) && field.FieldType != typeof(Behaviour) && field.FieldType != typeof(MonoBehaviour) && !IsSceneSingleton(field.FieldType))
                    {
                        field.SetValue(component, Made(field.FieldType, field.Name, root, made));
                    }
                }
            }
        }

        private static bool IsFillable(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component) && type != typeof(Behaviour)
                && type != typeof(MonoBehaviour) && type != typeof(Transform) && !IsSceneSingleton(type);
        }

        private static Component Made(Type type, string name, Transform root, Dictionary<Type, Component> made)
        {
            Component component;
            if (made.TryGetValue(type, out component))
            {
                return component;
            }
            // a reference typed by a base class points at the template's component of a derived type
            foreach (Component other in made.Values)
            {
                if (type.IsInstanceOfType(other))
                {
                    return other;
                }
            }
            GameObject child = Child(root, name);
            component = type == typeof(Transform) ? child.transform : child.GetComponent(type) ?? child.AddComponent(type);
            if (component is Renderer renderer)
            {
                // the renderer's material is art: a blank one
                renderer.sharedMaterial = new Material((Shader)null);
            }
            made[type] = component;
            Fill(component, root, made);
            return component;
        }

        private static GameObject Child(Transform root, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(root, false);
            return child;
        }

        private static bool IsSceneSingleton(Type type)
        {
            const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (MemberInfo member in type.GetMembers(statics))
                {
                    if ((member is PropertyInfo || member is FieldInfo) && member.Name.EndsWith("instance", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // Finds a component type by its name (with or without namespace), the app's own types first.
        public static Type FindComponentType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            if (componentTypes == null)
            {
                componentTypes = new Dictionary<string, Type>();
                Assembly appAssembly = typeof(PrefabTemplates).Assembly;
                AddComponentTypes(appAssembly);
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly != appAssembly)
                    {
                        AddComponentTypes(assembly);
                    }
                }
            }

            Type type;
            componentTypes.TryGetValue(typeName, out type);
            return type;
        }

        private static void AddComponentTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types;
            }

            for (int i = 0; i < types.Length; i++)
            {
                Type type = types[i];
                if (type == null || type.IsAbstract || type.IsGenericTypeDefinition || !typeof(Component).IsAssignableFrom(type))
                {
                    continue;
                }
                if (!componentTypes.ContainsKey(type.Name))
                {
                    componentTypes.Add(type.Name, type);
                }
                if (!string.IsNullOrEmpty(type.FullName) && !componentTypes.ContainsKey(type.FullName))
                {
                    componentTypes.Add(type.FullName, type);
                }
            }
        }
    }
}
