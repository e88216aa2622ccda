// Part of the Odin Serializer stand-in (Sirenix.Serialization), with no Odin counterpart: reads the data/ folder, the
// assets and scene objects that the editor would have serialized, as JSON with the member rules of SerializationUtility.
//   data/assets/NAME.json holds one asset: a ScriptableObject {"$type": "T", fields…} or a prefab, a GameObject
//   {"$type": "GameObject", "name", "layer", "tag", "active", "position", "euler", "scale",
//    "components": [{"$type": "T", fields…}], "children": [GameObject…]}.
//   data/scenes/NAME/*.json hold {"objects": [GameObject…]}, built in file-name order into the scene being loaded.
//   Where a UnityEngine.Object is expected: "NAME" (or {"$asset": "NAME"}) is the asset of that file, and art with no
//   file (a sprite, clip, tile…) is a blank placeholder of that name; {"$path": "Child/Grandchild"} is an object of the
//   same prefab or scene ("" is its root; "$component": "T" takes that component of it); an inline GameObject builds
//   one; an inline object builds that asset. An event's inspector-wired listeners are
//   {"m_PersistentCalls": [{"Target": {"$path": …, "$component": "T"}, "Method": "Name"}]}.
//   A component is taken from the GameObject that is found or built.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Sirenix.Serialization
{
    public static class DataAssets
    {
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();
        private static readonly Dictionary<(string, Type), Object> Placeholders = new Dictionary<(string, Type), Object>();

        // The data/ folder; set by the host before loading.
        public static string Folder { get; set; } = "data";

        public static void Reset()
        {
            Loaded.Clear();
            Placeholders.Clear();
        }

        public static T Load<T>(string name) where T : Object => (T)Cast(LoadAsset(name), typeof(T));

        public static bool Exists(string name) => File.Exists(AssetPath(name));

        // Builds the scene's objects; called from a scene builder, so they land in the scene being loaded.
        public static List<GameObject> BuildScene(string name)
        {
            var context = new Context(null);
            var objects = Directory.GetFiles(Path.Combine(Folder, "scenes", name), "*.json").OrderBy(f => f, StringComparer.Ordinal)
                .SelectMany(file => JObject.Parse(File.ReadAllText(file))["objects"])
                .Select(o => context.Build((JObject)o, null)).ToList();
            context.Populate();
            return objects;
        }

        private static string AssetPath(string name) => Path.Combine(Folder, "assets", name + ".json");

        private static Object LoadAsset(string name)
        {
            if (Loaded.TryGetValue(name, out var asset))
                return asset;
            var token = JToken.Parse(File.ReadAllText(AssetPath(name)));
            var context = new Context(name);
            asset = context.Create(token, typeof(Object));
            // Like Unity, an asset is named after its file, without the folder.
            if (asset is ScriptableObject || string.IsNullOrEmpty(asset.name))
                asset.name = Path.GetFileName(name);
            context.Populate();
            return asset;
        }

        private static Object Placeholder(string name, Type type)
        {
            if (type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)
                || typeof(ScriptableObject).IsAssignableFrom(type) && !IsArt(type))
                throw new FileNotFoundException("No data asset named " + name + " for a " + type.Name, AssetPath(name));
            if (!Placeholders.TryGetValue((name, type), out var blank))
            {
                blank = (Object)Activator.CreateInstance(type, true);
                blank.name = name;
                Placeholders[(name, type)] = blank;
            }
            return blank;
        }

        // Tiles are art too: a tile named in the data with no file is a blank tile.
        private static bool IsArt(Type type) => type.Namespace == "UnityEngine.Tilemaps";

        private static Object Cast(Object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            var gameObject = value as GameObject ?? (value as Component)?.gameObject;
            if (gameObject != null && type == typeof(GameObject))
                return gameObject;
            if (gameObject != null && typeof(Component).IsAssignableFrom(type) || type.IsInterface)
            {
                var component = gameObject?.GetComponent(type);
                if (component != null)
                    return component;
            }
            throw new JsonSerializationException("Data: " + value.name + " is not a " + type.Name);
        }

        private static JsonSerializer CreateSerializer(Context context)
        {
            var serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                ContractResolver = new OdinContractResolver(),
                SerializationBinder = new OdinTypeBinder(),
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                Converters = { new StringEnumConverter(), new UnityObjectConverter(context) }
            });
            return serializer;
        }

        // One prefab, asset or scene being read: objects are made first, their fields filled once all exist, so
        // that a field may name an object of the same prefab that comes later.
        private class Context
        {
            private readonly string AssetName;
            private readonly List<(object Target, JObject Fields, GameObject Root)> Pending =
                new List<(object, JObject, GameObject)>();
            private readonly List<ScriptableObject> Created = new List<ScriptableObject>();
            private readonly JsonSerializer Serializer;
            private readonly List<GameObject> SceneRoots = new List<GameObject>();
            internal GameObject CurrentRoot;

            public Context(string assetName)
            {
                AssetName = assetName;
                Serializer = CreateSerializer(this);
            }

            private bool IsScene => AssetName == null;

            public Object Create(JToken token, Type expected)
            {
                if (token is JValue value && value.Type == JTokenType.String)
                {
                    var name = (string)value;
                    return Exists(name) ? Cast(LoadAsset(name), expected) : Placeholder(name, expected);
                }
                var json = (JObject)token;
                if (json.TryGetValue("$asset", out var asset))
                    return Create(asset, expected);
                if (json.TryGetValue("$path", out var path))
                {
                    // "$component" names the component wanted where the field's type does not (e.g. an event's target).
                    var found = Find((string)path);
                    return json.TryGetValue("$component", out var component)
                        ? Cast(found, new OdinTypeBinder().BindToType(null, (string)component))
                        : Cast(found, expected);
                }

                var type = json.TryGetValue("$type", out var typeName)
                    ? new OdinTypeBinder().BindToType(null, (string)typeName)
                    : expected;
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                    return Cast(Build(json, null), expected);

                Object created;
                if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    var so = ScriptableObject.CreateForLoad(type);
                    Created.Add(so);
                    created = so;
                }
                else
                    created = (Object)Activator.CreateInstance(type, true);
                if (AssetName != null && !Loaded.ContainsKey(AssetName))
                    Loaded[AssetName] = created;
                Pending.Add((created, json, CurrentRoot));
                return created;
            }

            public GameObject Build(JObject json, Transform parent)
            {
                var name = (string)json["name"] ?? Path.GetFileName(AssetName) ?? "GameObject";
                GameObject gameObject;
                if (IsScene)
                {
                    gameObject = new GameObject(name);
                    if (parent == null)
                        SceneRoots.Add(gameObject);
                }
                else
                {
                    gameObject = Engine.CreateAsset(name, parent);
                    if (parent == null && !Loaded.ContainsKey(AssetName))
                        Loaded[AssetName] = gameObject;
                }
                if (parent != null && gameObject.transform.parent != parent)
                    gameObject.transform.SetParent(parent, false);
                var root = parent == null ? gameObject : CurrentRoot;
                var previousRoot = CurrentRoot;
                CurrentRoot = root;

                gameObject.layer = (int?)json["layer"] ?? 0;
                gameObject.tag = (string)json["tag"] ?? "Untagged";
                var claimed = new HashSet<Component>();
                foreach (JObject spec in json["components"] ?? new JArray())
                {
                    var type = new OdinTypeBinder().BindToType(null, (string)spec["$type"]);
                    // A component added before through [RequireComponent] is the one the spec fills.
                    var component = gameObject.m_Components
                        .FirstOrDefault(c => c.GetType() == type && !claimed.Contains(c)) ?? gameObject.AddComponent(type);
                    claimed.Add(component);
                    Pending.Add(((object)component, spec, root));
                }
                var transform = gameObject.transform;
                if (json["position"] != null)
                    transform.localPosition = json["position"].ToObject<Vector3>(Serializer);
                if (json["euler"] != null)
                    transform.localRotation = Quaternion.Euler(json["euler"].ToObject<Vector3>(Serializer));
                if (json["scale"] != null)
                    transform.localScale = json["scale"].ToObject<Vector3>(Serializer);
                foreach (JObject child in json["children"] ?? new JArray())
                    Build(child, transform);
                if (json["active"] != null && !(bool)json["active"])
                    gameObject.SetActive(false);
                CurrentRoot = previousRoot;
                return gameObject;
            }

            public void Populate()
            {
                for (var i = 0; i < Pending.Count; i++)
                {
                    var (target, fields, root) = Pending[i];
                    var previousRoot = CurrentRoot;
                    CurrentRoot = root;
                    var copy = (JObject)fields.DeepClone();
                    copy.Remove("$type");
                    // A component listed with no fields (a RectTransform, say) has nothing to fill.
                    if (copy.HasValues)
                        using (var reader = copy.CreateReader())
                            Serializer.Populate(reader, target);
                    CurrentRoot = previousRoot;
                }
                foreach (var so in Created)
                    ScriptableObject.Loaded(so);
            }

            // Like Unity's serializer: a serialized list, array or [Serializable] class the data leaves out is empty, not null.
            private static void FillDefaults(object target, int depth)
            {
                for (var type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                        | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        if (field.IsInitOnly || field.GetValue(target) != null
                            || !field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                            continue;
                        var fieldType = field.FieldType;
                        object value = null;
                        if (fieldType.IsArray)
                            value = Array.CreateInstance(fieldType.GetElementType(), 0);
                        else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                            value = Activator.CreateInstance(fieldType);
                        else if (depth < 5 && fieldType.IsClass && fieldType.IsSerializable && !fieldType.IsAbstract
                            && fieldType != typeof(string) && !typeof(Object).IsAssignableFrom(fieldType)
                            && !typeof(Delegate).IsAssignableFrom(fieldType) && fieldType.GetConstructor(Type.EmptyTypes) != null)
                        {
                            value = Activator.CreateInstance(fieldType);
                            FillDefaults(value, depth + 1);
                        }
                        if (value != null)
                            field.SetValue(target, value);
                    }
                }
            }

            private Object Find(string path)
            {
                var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
                Transform found;
                if (IsScene)
                {
                    found = SceneRoots.FirstOrDefault(r => r.name == parts.FirstOrDefault())?.transform;
                    parts = parts.Skip(1).ToArray();
                }
                else
                    found = CurrentRoot?.transform;
                foreach (var part in parts)
                    found = found == null ? null : found.Find(part);
                if (found == null)
                    throw new JsonSerializationException("Data: no object at " + path + " in " + (AssetName ?? "the scene"));
                return found.gameObject;
            }
        }

        // Reads every value of a UnityEngine.Object type through the context.
        private class UnityObjectConverter : JsonConverter
        {
            private readonly Context Context;

            public UnityObjectConverter(Context context)
            {
                Context = context;
            }

            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                return token.Type == JTokenType.Null ? null : Context.Create(token, objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
                throw new NotSupportedException();
        }
    }
}
