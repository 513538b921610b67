// Stand-in of Unity's camera, renderers, meshes, textures, particles, audio and gizmos (data holders, nothing is drawn or heard): plain replacement, Unity can't run here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();
        internal override void OnAttach() => all.Add(this);
        internal override void OnDetach() => all.Remove(this);

        // The enabled camera of an active object tagged "MainCamera", else the first enabled one.
        public static Camera main
        {
            get
            {
                var live = all.Where(c => c.enabled && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset).ToList();
                return live.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? live.FirstOrDefault();
            }
        }

        public float fieldOfView { get; set; } = 60f;
        float aspectValue = -1;
        public float aspect { get => aspectValue > 0 ? aspectValue : (float)Screen.width / Screen.height; set => aspectValue = value; }
        public void ResetAspect() => aspectValue = -1;

        // Perspective projection onto the 1280x720 screen; z is the depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = Mathf.Abs(p.z) < 1e-6f ? 1e-6f : p.z, f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float nx = p.x * f / aspect / z, ny = p.y * f / z;
            return new Vector3((nx + 1) * 0.5f * Screen.width, (ny + 1) * 0.5f * Screen.height, p.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
    }

    public class Light : Behaviour
    {
    }

    public class Texture : Object
    {
    }

    // Keeps the encoded image bytes it was given; nothing is decoded.
    public class Texture2D : Texture
    {
        byte[] data;
        public Texture2D(int width, int height) { }
        public bool LoadImage(byte[] bytes) { data = bytes; return bytes != null && bytes.Length > 0; }
        public byte[] EncodeToJPG() => data ?? new byte[0];
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
        public void RecalculateBounds() { }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
    }

    public enum ParticleSystemRenderMode { Billboard, Stretch }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public float velocityScale { get; set; }
    }

    // Holds emitted particles as data; they don't move or die.
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public Color startColor { get; set; }
            public float startSize { get; set; }
        }

        List<Particle> particles = new List<Particle>();
        public int particleCount => particles.Count;
        public void Play() { }
        public void Stop() { }
        public void Emit(EmitParams p, int count)
        {
            for (int i = 0; i < count; i++)
                particles.Add(new Particle { position = p.position });
        }
        public int GetParticles(Particle[] buffer)
        {
            int n = Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, n);
            return n;
        }
        public void SetParticles(Particle[] buffer, int size) => particles = buffer.Take(size).ToList();
    }

    // Clips are blank placeholders: only a name and a length.
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
    }

    // Playing only logs "Sound: <clip name>"; isPlaying lasts the clip's length (or until Stop when looping).
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        [NonSerialized] float start, end = -1;
        public bool isPlaying => end >= 0 && Time.time >= start && (loop || Time.time <= end);
        public void Play() => PlayDelayed(0);
        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            start = Time.time + delay;
            end = start + clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
            Debug.Log("Sound: " + clip.name);
        }
        public void Stop() => end = -1;
    }

    // Editor drawing: does nothing.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
