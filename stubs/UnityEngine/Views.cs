// Stand-in for the engine's (Unity's) prefabs, scenes and Instantiate: a view is a JSON node
// {"name", "active", "position", "size", "scale", "components": {"Type": {values}}, "children": [...]}
// and a scene file a JSON array of root nodes. Component values are set by Json.NET; a field of a
// Transform/Component/GameObject type takes a path relative to the view's root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    static class Views
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static IEnumerable<JObject> ReadScene(string name)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Scenes", name + ".json");
            return JArray.Parse(File.ReadAllText(file)).Cast<JObject>();
        }

        /// <summary>Builds a node's tree; a live one is in the scene, a template is not. Nothing is awakened.</summary>
        internal static GameObject Build(JObject node, string defaultName, bool live)
        {
            var values = new List<(Component, JObject)>();
            var root = BuildNode(node, defaultName, live, values);
            foreach (var (component, json) in values) Apply(component, json, root);
            root.source = node;
            return root;
        }

        static GameObject BuildNode(JObject node, string defaultName, bool live, List<(Component, JObject)> values)
        {
            var go = new GameObject((string)node["name"] ?? defaultName, live);
            go.activeSelfValue = (bool?)node["active"] ?? true;
            var rect = (RectTransform)go.transform;
            if (node["position"] is JArray p) rect.localPosition = new Vector3((float)p[0], (float)p[1], p.Count > 2 ? (float)p[2] : 0);
            if (node["size"] is JArray s) rect.sizeDelta = new Vector2((float)s[0], (float)s[1]);
            if (node["scale"] is JArray k) rect.localScale = new Vector3((float)k[0], (float)k[1], (float)k[2]);
            if (node["components"] is JObject components)
            {
                foreach (var property in components.Properties())
                {
                    var component = (Component)Activator.CreateInstance(FindType(property.Name));
                    component.gameObjectValue = go;
                    go.components.Add(component);
                    if (property.Value is JObject json && json.HasValues) values.Add((component, json));
                }
            }
            if (node["children"] is JArray children)
            {
                foreach (JObject child in children)
                {
                    var childObject = BuildNode(child, null, live, values);
                    childObject.transform.parentValue = go.transform;
                    go.transform.children.Add(childObject.transform);
                }
            }
            return go;
        }

        static void Apply(Component component, JObject json, GameObject root)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var property in json.Properties())
            {
                var type = component.GetType();
                var member = (MemberInfo)type.GetField(property.Name, flags) ?? type.GetProperty(property.Name, flags)
                    ?? throw new MissingMemberException(type.Name, property.Name);
                var memberType = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
                object value;
                if (typeof(GameObject).IsAssignableFrom(memberType) || typeof(Component).IsAssignableFrom(memberType))
                {
                    var target = root.transform.Find((string)property.Value);
                    value = memberType == typeof(GameObject) ? target?.gameObject : target?.GetComponent(memberType);
                }
                else value = property.Value.ToObject(memberType);
                if (member is FieldInfo field) field.SetValue(component, value);
                else ((PropertyInfo)member).SetValue(component, value);
            }
        }

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var found)) return found;
            try { System.Reflection.Assembly.Load("Game"); } catch (IOException) { }
            found = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
                ?? throw new TypeLoadException("No component type " + name);
            types[name] = found;
            return found;
        }

        /// <summary>A fresh live copy of a view, built from its description, under parent; awakened if active.</summary>
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var template = original as GameObject ?? (original as Component)?.gameObject;
            // Only objects carrying a source description, which Build sets on the roots it
            // returns, can be copied; others throw here, while Unity's Instantiate copies any
            // GameObject or Component.
            if (template?.source == null) throw new NotSupportedException("Only views loaded by Resources.Load can be instantiated");
            // The copy is rebuilt from the stored JSON, so changes made at runtime to the template
            // (values, active state, added children) are not carried over, unlike Unity, which
            // clones the object's current state.
            var copy = Build(template.source, template.name, true);
            copy.name = template.name + "(Clone)";
            if (parent != null)
            {
                copy.transform.parentValue = parent;
                parent.children.Add(copy.transform);
            }
            else Engine.AddRoot(copy);
            Engine.AwakeTree(copy);
            if (original is GameObject) return copy as T;
            if (original is Transform) return copy.transform as T;
            var index = template.components.Where(c => c.GetType() == original.GetType()).ToList().IndexOf((Component)(object)original);
            return (T)(object)copy.components.Where(c => c.GetType() == original.GetType()).ElementAt(index);
        }
    }
}
