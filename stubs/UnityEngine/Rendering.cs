// Stand-in for the Unity engine (not Unity's code): renderers, sprites, the camera, the animator
// and particles. Nothing is drawn; each keeps the values it is given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Camera maps points for an orthographic view only, sized by orthographicSize and the screen's
    /// aspect, and Animator remembers parameters and the state played on each layer, with no
    /// transitions.
    /// </summary>
    public class Sprite : Object
    {
        public Rect rect;
        public float pixelsPerUnit = 100f;
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Texture2D : Object { }

    public static class SortingLayer
    {
        static readonly string[] names = { "Default", "Background", "Planet", "Space", "UI" };
        /// <summary>
        /// IDs here are positions in a fixed list of five names, and an unknown name gives -1,
        /// unlike Unity, whose sorting layer IDs are not list positions.
        /// </summary>
        public static int NameToID(string name) => Array.IndexOf(names, name);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public int sortingLayerID;
        public string sortingLayerName = "Default";
        /// <summary>
        /// Unity's isVisible is true when some camera sees the renderer; here it is true whenever
        /// the renderer is enabled and its object is active.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite;
        public bool isCustomRangeActive;
        public int frontSortingOrder, backSortingOrder, frontSortingLayerID, backSortingLayerID;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public Color startColor = Color.white, endColor = Color.white;
        public Gradient colorGradient = new Gradient();
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public void SetPositions(Vector3[] newPositions) { positionCount = newPositions.Length; newPositions.CopyTo(positions, 0); }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class Gradient { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// Unity returns the enabled camera tagged MainCamera; this stub returns whichever Camera
        /// the search finds first.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 ViewportToWorldPoint(Vector3 p) =>
            transform.position + transform.rotation * new Vector3((p.x - 0.5f) * 2f * HalfWidth, (p.y - 0.5f) * 2f * orthographicSize, p.z);
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 d = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(d.x / (2f * HalfWidth) + 0.5f, d.y / (2f * orthographicSize) + 0.5f, d.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));
    }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        readonly string[] playing = new string[4];
        public RuntimeAnimatorController runtimeAnimatorController;
        public int layerCount = 1;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0f;
        /// <summary>
        /// In Unity a transition consumes a trigger; here it stays set, reading true through
        /// GetBool, until ResetTrigger removes it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters.Remove(name);
        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => layerWeights.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1f : 0f;
        /// <summary>Enters the named state on the layer (layer 0 when none is given); the layer then
        /// reports a clip of that name, as the state machine would.</summary>
        public void Play(string stateName, int layer = -1) => playing[Math.Max(layer, 0)] = stateName;
        /// <summary>A controller always plays a state: a blank one until a state is played.</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            new[] { new AnimatorClipInfo { clip = new AnimationClip { name = playing[layerIndex] ?? "" } } };
    }

    public class ParticleSystem : Component
    {
        internal bool emissionEnabled = true;
        internal List<Burst> bursts = new List<Burst>();
        internal float startSize = 1f, duration = 5f;

        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        /// <summary>No particles fly, so no collision events are found.</summary>
        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            return 0;
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float startSize { get => system.startSize; set => system.startSize = value; }
            public float duration { get => system.duration; set => system.duration = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
            public int burstCount
            {
                get => system.bursts.Count;
                set { while (system.bursts.Count < value) system.bursts.Add(default); if (system.bursts.Count > value) system.bursts.RemoveRange(value, system.bursts.Count - value); }
            }
            public void SetBurst(int index, Burst burst) => system.bursts[index] = burst;
        }

        public struct Burst
        {
            public float time, count;
            public Burst(float time, float count) { this.time = time; this.count = count; }
        }
    }

    public struct ParticleCollisionEvent
    {
        public Component colliderComponent;
        public Vector3 intersection;
    }
}
