// Stand-in for the engine's cameras, lights, renderers, materials, meshes, particles, sound and
// animation: they keep the values the game gives them and draw or play nothing. A camera's projection
// and a sound's playing time are real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Renderer.isVisible works by asking every camera for WorldToViewportPoint, which scales by
    /// Screen size through the camera's rect, while the isPlaying of particles and sound sources is
    /// worked out from Time.time each time it is read.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float depth;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;

        public static Camera main
        {
            get
            {
                return (Camera)FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).CompareTag("MainCamera"));
            }
        }
        public float pixelWidth { get { return Screen.width * rect.width; } }
        public float pixelHeight { get { return Screen.height * rect.height; } }
        public float GetScreenWidth() { return pixelWidth; }
        public float GetScreenHeight() { return pixelHeight; }
        public float aspect { get { return pixelHeight == 0f ? 1f : pixelWidth / pixelHeight; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * p.z;
            if (p.z == 0f) h = 1e-6f;
            return new Vector3(0.5f + 0.5f * p.x / (h * aspect), 0.5f + 0.5f * p.y / h, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(rect.x * Screen.width + v.x * pixelWidth, rect.y * Screen.height + v.y * pixelHeight, v.z);
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }

    public class Texture : Object
    {
        public int width = 64;
        public int height = 64;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Texture mainTexture;
        public Material() { }
        public Material(Material source)
        {
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            mainTexture = source.mainTexture;
            name = source.name;
        }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : Color.white; }
        public void SetColor(string name, Color c) { colors[name] = c; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float f) ? f : 0f; }
        public void SetFloat(string name, float v) { floats[name] = v; }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void AddColor(string name, Color value) { colors[name] = value; }
        public void Clear() { colors.Clear(); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] materialList = { new Material() };
        bool instanced;
        [NonSerialized] internal MaterialPropertyBlock propertyBlock;

        // As in the engine, reading material or materials gives this renderer its own copies.
        public Material[] materials
        {
            get
            {
                if (!instanced) { materialList = materialList.Select(m => m == null ? null : new Material(m)).ToArray(); instanced = true; }
                return materialList;
            }
            set { materialList = value; instanced = true; }
        }
        public Material material { get { return materials.FirstOrDefault(); } set { materials = new[] { value }; } }
        public Material sharedMaterial { get { return materialList.FirstOrDefault(); } set { materialList = new[] { value }; instanced = false; } }
        /// <summary>
        /// This is true when the transform's position lies in front of any camera and inside its
        /// viewport, with clip planes and the renderer's bounds not used; Unity instead goes by
        /// whether any camera rendered the renderer's bounds.
        /// </summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                return FindObjectsOfType(typeof(Camera)).Cast<Camera>().Any(c =>
                {
                    Vector3 v = c.WorldToViewportPoint(transform.position);
                    return v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
                });
            }
        }
        public Matrix4x4 localToWorldMatrix { get { return transform.localToWorldMatrix; } }
        public Matrix4x4 worldToLocalMatrix { get { return transform.worldToLocalMatrix; } }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { propertyBlock = properties; }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { public float time = 1f; }
    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[2];
        internal float startWidth = 1f, endWidth = 1f;
        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    public sealed class GUIText : Behaviour
    {
        public string text = "";
    }

    // Plays nothing; isPlaying is true from Play until Stop (and, unless it loops, for its duration).
    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public float startSize = 1f;
        public float duration = 1f;
        public bool loop = true;
        public bool playOnAwake = true;
        [NonSerialized] bool playing;
        [NonSerialized] float started;

        void Awake() { if (playOnAwake) Play(); }
        public bool isPlaying { get { return playing && (loop || Time.time - started < duration); } }
        public void Play() { playing = true; started = Time.time; }
        public void Stop() { playing = false; }
        public void Clear() { }
    }

    public sealed class AudioClip : Object
    {
        public float length = 1f;
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float dopplerLevel = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        [NonSerialized] bool playing;
        [NonSerialized] float started;

        void Awake() { if (playOnAwake && clip != null) Play(); }
        public bool isPlaying
        {
            get { return playing && clip != null && (loop || (Time.time - started) * Mathf.Abs(pitch) < clip.length); }
        }
        public void Play() { playing = true; started = Time.time; }
        public void Stop() { playing = false; }
        /// <summary>
        /// The clip is ignored and nothing is played or changed here, whereas Unity plays the clip
        /// once alongside whatever the source is playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public sealed class AnimationState
    {
        public string name;
        public float normalizedSpeed = 1f;
        public float speed = 1f;
        public float weight;
        public bool enabled;
        public WrapMode wrapMode;
    }

    // Keeps each named state's weight: Play and CrossFade make one state the only one playing, Blend
    // sets a state's weight, Stop stops them all.
    public sealed class Animation : Behaviour
    {
        public WrapMode wrapMode;
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        /// <summary>
        /// An unknown name makes and keeps a new state here, where Unity returns null.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState { name = name, wrapMode = wrapMode };
                return s;
            }
        }
        public bool isPlaying { get { return states.Values.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { return states.TryGetValue(name, out AnimationState s) && s.enabled; }
        /// <summary>
        /// This gives true for any name, where Unity gives false when no clip with that name can be
        /// played.
        /// </summary>
        public bool Play(string animation)
        {
            CrossFade(animation);
            return true;
        }
        public void CrossFade(string animation) { CrossFade(animation, 0.3f); }
        /// <summary>
        /// fadeLength is ignored, so the weights switch at once, where Unity fades them over
        /// fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength)
        {
            foreach (AnimationState s in states.Values) { s.enabled = false; s.weight = 0f; }
            AnimationState state = this[animation];
            state.enabled = true;
            state.weight = 1f;
        }
        public AnimationState CrossFadeQueued(string animation) { return CrossFadeQueued(animation, 0.3f, QueueMode.CompleteOthers); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength) { return CrossFadeQueued(animation, fadeLength, QueueMode.CompleteOthers); }
        /// <summary>
        /// With CompleteOthers while a state is playing, the animation is never started here, where
        /// Unity queues it to start when the others finish.
        /// </summary>
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            if (queue == QueueMode.PlayNow || !isPlaying) CrossFade(animation, fadeLength);
            return this[animation];
        }
        public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
        public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState state = this[animation];
            state.weight = targetWeight;
            state.enabled = targetWeight > 0f;
        }
        public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.weight = 0f; } }
    }
}
