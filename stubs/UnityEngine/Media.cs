// A plain stand-in for the Unity engine (no Unity here): no renderer and no audio device. These keep
// their settings and state so that a run can read them; nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>What PlayOneShot was last asked to play, with its volume.</summary>
        public AudioClip lastOneShot { get; private set; }
        public float lastOneShotVolume { get; private set; }

        public void Play() { if (isActiveAndEnabled) isPlaying = clip != null; }
        /// <summary>
        /// The delay is ignored, so the clip counts as playing at once rather than after the given
        /// seconds, as it would in Unity.
        /// </summary>
        public void PlayDelayed(float delay) => Play();
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            if (!isActiveAndEnabled) return;
            lastOneShot = clip; lastOneShotVolume = volumeScale;
        }
    }

    public class Texture : Object { }
    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are dropped in this stub, whereas a Unity texture keeps them as its
        /// size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }
    public class Font : Object { }
    public class Mesh : Object { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        /// <summary>Makes a shader known to Find; no other shader exists here.</summary>
        public static Shader Register(string name) => known[name] = new Shader { name = name };
        public static Shader Find(string name) => known.TryGetValue(name, out Shader s) ? s : null;
        public static int PropertyToID(string name) { if (!ids.ContainsKey(name)) ids[name] = ids.Count + 1; return ids[name]; }
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader; color = source.color;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
        }
        public void SetFloat(int id, float value) => floats[id] = value;
        public void SetFloat(string name, float value) => floats[Shader.PropertyToID(name)] = value;
        public float GetFloat(int id) => floats.TryGetValue(id, out float f) ? f : 0;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        public void SetFloat(string name, float value) => floats[Shader.PropertyToID(name)] = value;
        public float GetFloat(string name) => floats.TryGetValue(Shader.PropertyToID(name), out float f) ? f : 0;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get; set; } = new Material[1];
        Material[] instances;
        public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { sharedMaterials = new[] { value }; instances = null; } }
        // Reading material or materials gives this renderer its own copies, named "name (Instance)".
        public Material[] materials
        {
            get
            {
                if (instances == null)
                {
                    instances = new Material[sharedMaterials.Length];
                    for (int i = 0; i < instances.Length; i++)
                        instances[i] = new Material(sharedMaterials[i] ?? new Material((Shader)null)) { name = (sharedMaterials[i]?.name ?? "Default") + " (Instance)" };
                }
                return instances;
            }
            set { sharedMaterials = value; instances = null; }
        }
        public Material material { get { return materials.Length > 0 ? materials[0] : null; } set { sharedMaterial = value; } }
        public MaterialPropertyBlock propertyBlock { get; private set; }
        /// <summary>
        /// The material index is ignored and a single block is kept for the whole renderer, while
        /// Unity keeps a block for each material slot.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) { propertyBlock = properties; }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5;
        public Gradient colorGradient { get; set; } = new Gradient();
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1;
    }

    public class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public float fieldOfView { get; set; } = 60;
        public float depth { get; set; }
        /// <summary>
        /// The projection stays identity in this stub, so it never follows fieldOfView or the clip
        /// planes, while Unity builds it from those settings until it is overridden.
        /// </summary>
        public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
        public void ResetProjectionMatrix() => projectionMatrix = Matrix4x4.identity;
        public void ResetWorldToCameraMatrix() { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed { get; set; } = 1;
        /// <summary>Seconds the animation has been advanced by Update.</summary>
        public float playbackTime { get; private set; }
        public void Update(float deltaTime) => playbackTime += deltaTime;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0;
        /// <summary>
        /// A trigger set here stays true until something sets it false, since nothing consumes it,
        /// while Unity clears a trigger when a transition uses it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public bool GetTrigger(string name) => GetBool(name);
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }
            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }
            public Color color { get; set; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public bool applyShapeToPosition { get; set; }
        }

        // The modules stay bound to their system: writing through a copy changes the system.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get { return ps.startColor; } set { ps.startColor = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get { return ps.rateOverTime; } set { ps.rateOverTime = value; } }
        }

        MinMaxGradient startColor = new MinMaxGradient(Color.white);
        MinMaxCurve rateOverTime = new MinMaxCurve(10);
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public bool isPlaying { get; private set; }
        /// <summary>Particles asked for with Emit.</summary>
        public int emitted { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Emit(int count) => emitted += count;
        public void Emit(EmitParams emitParams, int count) => emitted += count;
    }
}
