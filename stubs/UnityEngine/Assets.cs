// Stand-in for UnityEngine's assets and plain components: ScriptableObject, TextAsset, Sprite, AudioClip, Material,
// Font, AnimationClip, RuntimeAnimatorController, Animator, AudioSource, Renderer/SpriteRenderer/MeshRenderer,
// Rigidbody, Camera, Canvas, RectTransformUtility, TextGenerator, Resources and JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        internal static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Engine.New(type);
    }

    public class TextAsset : Object
    {
        readonly string m_text = "";
        public TextAsset() { }
        public TextAsset(string text) { m_text = text ?? ""; }
        public string text => m_text;
    }

    public sealed class Sprite : Object { }
    public class Material : Object { }
    public sealed class Font : Object { }
    public sealed class AudioClip : Object { public float length => 1f; }
    public sealed class AnimationClip : Object { public float length => 1f; }
    public struct AnimatorStateInfo { public float length => 1f; }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips => new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<string, List<string>> clipEvents = new Dictionary<string, List<string>>();
        [SerializeField] RuntimeAnimatorController m_Controller;
        internal string state;

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller ??= new RuntimeAnimatorController(); set => m_Controller = value; }
        public void Play(string stateName) => Play(stateName, -1, 0);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            Engine.CancelTimers(this, "clip");
            if (clipEvents.TryGetValue(stateName, out var methods))
                Engine.AddTimer(this, "clip", 1f - normalizedTime, () =>
                {
                    if (!enabled || !Engine.Live(this)) return;
                    foreach (var m in methods) Engine.SendUpwards(gameObject, m);
                });
        }
        public void SetTrigger(string name) => Play(name);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();

        // Stand-in only: the placeholder clip of this state carries an animation event that calls `method` when the
        // clip ends (1 s after Play), on the Animator's GameObject, or the nearest parent that has such a method.
        public static void AddClipEvent(string state, string method)
        {
            if (!clipEvents.TryGetValue(state, out var list)) clipEvents[state] = list = new List<string>();
            list.Add(method);
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Mute;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Renderer : Component
    {
        [SerializeField] int m_SortingOrder;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Sprite m_Sprite;
        public Color color { get => m_Color; set => m_Color = value; }
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public sealed class MeshRenderer : Renderer { }
    public sealed class Rigidbody : Component { }

    public sealed class Camera : Behaviour
    {
        public static Camera main => Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] Camera m_Camera;
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }

    public sealed class TextGenerator { }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        static Object Load(string path, Type type)
        {
            cache.TryGetValue(path, out var hit);
            if (hit is GameObject template && typeof(Component).IsAssignableFrom(type))
                return template.GetComponent(type) ?? AddTo(template, type);
            if (hit != null && type.IsInstanceOfType(hit)) return hit;
            string name = path.Substring(path.LastIndexOf('/') + 1), file = FindFile(path);
            Object o = null;
            if (file != null && (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type))) o = LoadScriptable(file, type);
            if (o == null && file != null && (type == typeof(Object) || type == typeof(TextAsset))) o = new TextAsset(File.ReadAllText(file));
            if (o == null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                Engine.assetDepth++;
                GameObject go;
                try { o = go = new GameObject(name); Engine.BuildPrefab(path, go); } finally { Engine.assetDepth--; }
                cache[path] = o;
                return type == typeof(GameObject) ? go : go.GetComponent(type) ?? AddTo(go, type);
            }
            if (o == null && type != typeof(Object) && !type.IsAbstract)
                o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Engine.New(type);
            if (o == null) return null;
            o.m_name = name;
            return cache[path] = o;
        }

        static Component AddTo(GameObject template, Type type)
        {
            if (type.IsAbstract) return null;
            Engine.assetDepth++;
            try
            {
                var c = template.AddComponent(type);
                Engine.Fill(c);
                return c;
            }
            finally { Engine.assetDepth--; }
        }

        static string FindFile(string path)
        {
            var dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path) && !f.EndsWith(".meta"));
        }

        // A ScriptableObject asset is a JSON object; its type is the requested one or, for Load(path), its "m_Script".
        static Object LoadScriptable(string file, Type type)
        {
            try
            {
                var text = File.ReadAllText(file);
                if (JToken.Parse(text) is not JObject json) return null;
                if (type == typeof(Object))
                {
                    var script = (string)json["m_Script"];
                    type = script == null ? null : AssemblyLoadContext.GetLoadContext(typeof(Engine).Assembly).Assemblies
                        .Select(a => a.GetType(script)).FirstOrDefault(t => t != null && typeof(ScriptableObject).IsAssignableFrom(t));
                    if (type == null) return null;
                }
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(text, so);
                return so;
            }
            catch (JsonException) { return null; }
        }
    }

    public static class JsonUtility
    {
        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) => Engine.SerializedFields(t).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.PropertyName = member.Name;
                p.Readable = p.Writable = true;
                p.Ignored = typeof(Object).IsAssignableFrom(p.PropertyType);
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(), ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
        public static void FromJsonOverwrite(string json, object target) => JsonConvert.PopulateObject(json, target, settings);
    }
}
