// Stand-in for the Unity engine (UnityEngine): the camera, touch input, 2D hit tests, and plain
// stand-ins for the renderer, the sound and video devices and the IMGUI buttons. Renderers hold
// what is set on them and draw nothing; sound and video print a line when they start.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>An orthographic camera looking down +z, without rotation.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float depth;
        /// <summary>
        /// The screen size here is fixed at 1080 by 1920 and can be set, while the engine takes it
        /// from the screen or the target texture. With the default size of 5, HalfWidth is 5 × 1080
        /// / 1920 = 2.8125 world units.
        /// </summary>
        public int pixelWidth = 1080;
        public int pixelHeight = 1920;
        public RenderTexture targetTexture;

        float HalfHeight { get { return orthographicSize; } }
        float HalfWidth { get { return orthographicSize * pixelWidth / pixelHeight; } }

        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            Vector3 eye = transform.position;
            // Rotation and perspective projection are ignored here, unlike in the engine, so
            // results match the engine only for an unrotated orthographic camera facing +z.
            return new Vector3(eye.x + (viewport.x * 2f - 1f) * HalfWidth, eye.y + (viewport.y * 2f - 1f) * HalfHeight, eye.z + viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            return ViewportToWorldPoint(new Vector3(screen.x / pixelWidth, screen.y / pixelHeight, screen.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 eye = transform.position;
            return new Vector3(((world.x - eye.x) / HalfWidth + 1f) / 2f * pixelWidth, ((world.y - eye.y) / HalfHeight + 1f) / 2f * pixelHeight, world.z - eye.z);
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Touches are set by the host or a test before each frame; the touch screen has no mouse, a test may plug one in.</summary>
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static bool mousePresent;
        public static Vector3 mousePosition = Vector3.zero;
        /// <summary>
        /// Mouse buttons always report false here, even when a test sets mousePresent, while the
        /// engine reports the real button state.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }

    public class Collider : Component { }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        internal bool Contains(Vector2 point)
        {
            Vector3 center = transform.TransformPoint(offset);
            Vector3 scale = transform.lossyScale;
            // The box is tested axis-aligned here, ignoring the object's rotation, which the
            // engine takes into account. A box of size 1 at scale 2 holds points up to 1 unit from
            // its centre on each axis.
            return Math.Abs(point.x - center.x) <= Math.Abs(size.x * scale.x) / 2f
                && Math.Abs(point.y - center.y) <= Math.Abs(size.y * scale.y) / 2f;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Collider collider { get; set; }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Collider2D collider { get; set; }
    }

    /// <summary>No 3D collider is ever made here, so nothing is hit.</summary>
    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) { return new RaycastHit[0]; }
    }

    public static class Physics2D
    {
        /// <summary>With a zero direction: every enabled box on an active object that holds the point.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            // A nonzero direction is ignored here too, while the engine casts a ray along it.
            return Object.FindObjectsOfType<BoxCollider2D>().Where(b => b.enabled && b.Contains(origin))
                .Select(b => new RaycastHit2D { point = origin, collider = b }).ToArray();
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
    }

    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material material;
        internal MaterialPropertyBlock propertyBlock;

        public void SetPropertyBlock(MaterialPropertyBlock properties) { propertyBlock = properties; }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPositions(Vector3[] newPositions) { Array.Copy(newPositions, positions, Math.Min(newPositions.Length, positions.Length)); }
        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public Vector2[] uv;
        public int[] triangles;
        public Vector3[] normals;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Both do nothing here; the engine copies pixels from the active render target and uploads
        /// them.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        float startedAt;

        void OnEnable() { startedAt = Time.time; }

        /// <summary>
        /// Here alive only means that less than duration seconds have passed since OnEnable, and
        /// withChildren is ignored, whereas the engine checks for live particles.
        /// </summary>
        public bool IsAlive(bool withChildren = true) { return Time.time - startedAt < duration; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class GUILayout
    {
        internal static readonly HashSet<string> clicked = new HashSet<string>();

        /// <summary>Clicks the button with this label on the next OnGUI pass.</summary>
        public static void Click(string label) { clicked.Add(label); }

        public static bool Button(string text) { return clicked.Contains(text); }
    }

    /// <summary>A silent clip with a name and a length in seconds.</summary>
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    /// <summary>Plays its clip for the clip's length, scaled by pitch; prints a line when a clip starts.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float pitch = 1f;
        public float time;
        public AudioMixerGroup outputAudioMixerGroup;
        bool playing, paused;

        public bool isPlaying { get { return playing && !paused; } }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            playing = true;
            paused = false;
            time = 0f;
            Console.WriteLine("[audio] " + clip.name + (outputAudioMixerGroup == null ? "" : " on " + outputAudioMixerGroup.name) + (loop ? " (loop)" : ""));
        }

        public void Stop() { playing = false; paused = false; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }

        void OnDisable() { Stop(); }

        void Update()
        {
            if (!isPlaying || clip == null) return;
            time += Time.deltaTime * Math.Abs(pitch);
            if (time < clip.length) return;
            if (loop) time = 0f;
            else playing = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    /// <summary>Named groups and float parameters; setting one prints it.</summary>
    public class AudioMixer : Object
    {
        public List<string> groups = new List<string>();
        public List<string> parameters = new List<string>();
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerGroup> madeGroups = new Dictionary<string, AudioMixerGroup>();

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.Where(g => g.Contains(subPath)).Select(g =>
            {
                AudioMixerGroup group;
                if (!madeGroups.TryGetValue(g, out group)) madeGroups[g] = group = new AudioMixerGroup { name = g };
                return group;
            }).ToArray();
        }

        public bool SetFloat(string name, float value)
        {
            if (!parameters.Contains(name)) return false;
            values[name] = value;
            Console.WriteLine("[mixer] " + name + " = " + value);
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            return parameters.Contains(name) && (values.TryGetValue(name, out value) || true);
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length = 2.0;
    }

    /// <summary>Plays a placeholder clip for its length when enabled; prints a line when it starts.</summary>
    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        public bool playOnAwake = true;
        double played;

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        public void Prepare() { isPrepared = true; }

        public void Play()
        {
            isPrepared = true;
            isPlaying = true;
            played = 0;
            Console.WriteLine("[video] " + (clip == null ? name : clip.name));
        }

        public void Stop() { isPlaying = false; isPrepared = false; }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() { Stop(); }

        void Update()
        {
            if (!isPlaying) return;
            played += Time.deltaTime;
            if (clip == null || played >= clip.length)
            {
                isPlaying = false;
                isPrepared = false;
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call();
        }
    }
}
