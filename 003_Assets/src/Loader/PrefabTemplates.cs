using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace VRMeeting
{
    // Builds the prefab templates in code: a plain GameObject with the named components, kept under an
    // inactive root so that the template itself never runs; its instances (Object.Instantiate) do.
    public static class PrefabTemplates
    {
        private static GameObject templatesRoot;
        private static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        private static Dictionary<string, Type> componentTypes;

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
            }
            return template;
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
