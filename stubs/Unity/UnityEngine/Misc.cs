// Stand-in for the rest of UnityEngine that the scripts name: attributes, assets (TextAsset, Sprite, Texture2D,
// AudioClip), Resources, Canvas, CanvasGroup, Camera, AudioSource, 2D colliders and their trigger messages,
// JsonUtility, text measuring.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class MinAttribute : PropertyAttribute
    {
        public MinAttribute(float min) { }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    public sealed class DisallowMultipleComponent : Attribute { }

    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public sealed class TextAsset : Object
    {
        readonly string content;
        internal TextAsset(string name, string text) { this.name = name; content = text; }
        public string text => content;
    }

    public class Texture : Object
    {
        internal int widthValue, heightValue;
        public int width => widthValue;
        public int height => heightValue;
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, DXT1Crunched = 28, DXT5Crunched = 29 }

    public sealed class Texture2D : Texture
    {
        readonly TextureFormat textureFormat;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            widthValue = width;
            heightValue = height;
            this.textureFormat = textureFormat;
        }

        internal Texture2D(string name, int width, int height) : this(width, height, TextureFormat.RGBA32, false) { this.name = name; }

        public TextureFormat format => textureFormat;
        /// <summary>
        /// Always true, where in Unity an imported texture is readable only if its import settings
        /// allow it.
        /// </summary>
        public bool isReadable => true;

        // What is on the screen is not drawn here: a read gives a blank image of the asked size.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        /// <summary>
        /// A white PNG of the texture's size, whatever was read or set; Unity encodes the real
        /// pixels.
        /// </summary>
        public byte[] EncodeToPNG() => StandIn.Png.Blank(width, height);
    }

    public sealed class Sprite : Object
    {
        readonly Texture2D tex;

        internal Sprite(string name, int width, int height)
        {
            this.name = name;
            tex = new Texture2D(name, width, height);
        }

        public Texture2D texture => tex;
        public Rect rect => new Rect(0f, 0f, tex.width, tex.height);
        public Rect textureRect => rect;
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip(string name) { this.name = name; }
    }

    public sealed class Material : Object { }

    public sealed class Resources
    {
        // What a scene registers under a Resources path (prefabs, sprites) is found before the files.
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".json" };
        static readonly string[] imageExtensions = { ".png" };

        /// <summary>
        /// Apart from registered objects, only TextAsset from .txt or .json and Sprite from .png
        /// come from disk; other types give null, unlike Unity.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (registered.TryGetValue(path, out Object o))
            {
                if (o is T t) return t;
                if (o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
            }
            string basePath = Path.Combine(StandIn.Engine.dataRoot, "Resources", path);
            if (typeof(T) == typeof(TextAsset) && Find(basePath, textExtensions) is string textFile)
                return new TextAsset(Path.GetFileNameWithoutExtension(textFile), File.ReadAllText(textFile)) as T;
            if (typeof(T) == typeof(Sprite) && Find(basePath, imageExtensions) is string imageFile)
            {
                var (w, h) = StandIn.Png.Size(imageFile);
                return new Sprite(Path.GetFileNameWithoutExtension(imageFile), w, h) as T;
            }
            return null;
        }

        static string Find(string basePath, string[] extensions) =>
            extensions.Select(e => basePath + e).FirstOrDefault(File.Exists);
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Any camera FindObjectOfType finds; Unity's Camera.main takes an enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
    }

    public sealed class Canvas : Behaviour
    {
        internal RenderMode renderModeValue = RenderMode.ScreenSpaceOverlay;
        internal float scaleFactorValue = 1f;

        public static void ForceUpdateCanvases() { }
        /// <summary>
        /// Always null, where Unity gives the camera assigned to a camera-space or world-space
        /// canvas.
        /// </summary>
        public Camera worldCamera => null;
        public RenderMode renderMode => renderModeValue;
        public float scaleFactor => scaleFactorValue;

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c) root = c;
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        internal float alphaValue = 1f;
        internal bool blocksRaycastsValue = true;
        internal bool interactableValue = true;

        public float alpha { get => alphaValue; set => alphaValue = Mathf.Clamp01(value); }
        public bool blocksRaycasts { get => blocksRaycastsValue; set => blocksRaycastsValue = value; }
        public bool interactable { get => interactableValue; set => interactableValue = value; }
    }

    // Plays nothing: it keeps what the scripts set and whether it is playing.
    public sealed class AudioSource : Behaviour
    {
        internal AudioClip clipValue;
        internal bool loopValue;
        internal float pitchValue = 1f;
        [NonSerialized] bool playing;

        public AudioClip clip { get => clipValue; set => clipValue = value; }
        public bool loop { get => loopValue; set => loopValue = value; }
        public float pitch { get => pitchValue; set => pitchValue = value; }
        /// <summary>
        /// Stays true until Stop or Pause, since nothing here ends a clip; in Unity it turns false
        /// when a non-looping clip finishes.
        /// </summary>
        public bool isPlaying => playing;
        public void Play() => playing = clipValue != null;
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void UnPause() => playing = clipValue != null;
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Collider2D : Behaviour
    {
        internal bool isTriggerValue;
        public bool isTrigger { get => isTriggerValue; set => isTriggerValue = value; }
        /// <summary>
        /// Any collider but BoxCollider2D is a point at its transform position in the trigger
        /// check.
        /// </summary>
        internal virtual Rect WorldBounds => new Rect(transform.position.x, transform.position.y, 0f, 0f);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        internal Vector2 sizeValue = new Vector2(1f, 1f);
        internal Vector2 offsetValue;

        public Vector2 size { get => sizeValue; set => sizeValue = value; }

        internal override Rect WorldBounds
        {
            get
            {
                // The box stays axis-aligned and is sized by lossyScale; rotation only moves its
                // centre, while Unity's box turns with the object.
                Vector3 c = transform.TransformPoint(new Vector3(offsetValue.x, offsetValue.y, 0f));
                Vector3 s = transform.lossyScale;
                float w = Math.Abs(sizeValue.x * s.x), h = Math.Abs(sizeValue.y * s.y);
                return new Rect(c.x - w / 2f, c.y - h / 2f, w, h);
            }
        }
    }

    public sealed class Rigidbody2D : Component
    {
        internal float gravityScaleValue = 1f;
        internal bool isKinematicValue;
        internal Vector2 velocityValue;

        public float gravityScale { get => gravityScaleValue; set => gravityScaleValue = value; }
        public bool isKinematic { get => isKinematicValue; set => isKinematicValue = value; }
        public Vector2 velocity { get => velocityValue; set => velocityValue = value; }
    }

    // Trigger messages only: overlapping enabled colliders on active objects, one of them a trigger and one with a
    // Rigidbody2D, get OnTriggerEnter2D / OnTriggerExit2D with the other collider (disabled scripts too).
    internal static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() => touching.Clear();

        internal static void Simulate()
        {
            var colliders = StandIn.Engine.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabledValue).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !(a.isTriggerValue || b.isTriggerValue)) continue;
                    if (a.GetComponentInParent<Rigidbody2D>() == null && b.GetComponentInParent<Rigidbody2D>() == null) continue;
                    if (Overlap(a.WorldBounds, b.WorldBounds)) now.Add((a, b));
                }
            // No OnTriggerStay2D is sent for pairs that stay touching, unlike Unity.
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Send(pair, "OnTriggerEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Send(pair, "OnTriggerExit2D");
            touching.Clear();
            touching.UnionWith(now);
        }

        static bool Overlap(Rect a, Rect b) =>
            a.x <= b.x + b.width && b.x <= a.x + a.width && a.y <= b.y + b.height && b.y <= a.y + a.height;

        static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            Deliver(pair.a, pair.b, message);
            Deliver(pair.b, pair.a, message);
        }

        static void Deliver(Collider2D self, Collider2D other, string message)
        {
            if (self.gameObject == null || self.gameObject.destroyed) return;
            foreach (MonoBehaviour mb in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                StandIn.Messages.Call(mb, message, other);
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Types deriving from UnityEngine.Object are not refused here, where Unity's FromJson
        /// throws for them.
        /// </summary>
        public static T FromJson<T>(string json) => (T)StandIn.Json.Read(json, typeof(T));
    }

    public sealed class SystemInfo
    {
        /// <summary>
        /// A fixed value; Unity reports the limit of the graphics device.
        /// </summary>
        public static int maxTextureSize => 16384;
    }

    public struct TextGenerationSettings
    {
        internal float width;
        internal float fontSize;
    }

    // Lines of text as a plain wrap: each character half the font size wide, Hangul and other wide characters a full one.
    public sealed class TextGenerator
    {
        int lines;
        public int lineCount => lines;

        public bool Populate(string str, TextGenerationSettings settings)
        {
            lines = StandIn.TextMeasure.LineCount(str, settings.fontSize, settings.width);
            return true;
        }
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public static class GraphicsFormatUtility
    {
        public static bool IsCrunchFormat(TextureFormat format) =>
            format == TextureFormat.DXT1Crunched || format == TextureFormat.DXT5Crunched;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
