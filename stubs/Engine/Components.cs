// Stand-in for the engine's built-in components and assets: Camera, Renderer, Material, Mesh, Texture2D, TextMesh, ParticleSystem, Animator, BoxCollider, audio (namespace UnityEngine).
using System.Collections.Generic;

namespace UnityEngine
{
    // An orthographic camera looking down +z from its position; rotation is not taken into account.
    public class Camera : Component
    {
        public float orthographicSize { get; set; } = 5f;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        // The first camera on an active object, in creation order.
        public static Camera main
        {
            get
            {
                foreach (Component c in EngineHost.components)
                {
                    // Any active camera qualifies here, and the first one made wins. Unity's
                    // Camera.main instead returns the first enabled camera tagged MainCamera; this
                    // stub never looks at tags.
                    if (c is Camera cam && !cam.destroyed && cam.gameObject.activeInHierarchy)
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                eye.y + (position.y / Screen.height - 0.5f) * 2f * orthographicSize, eye.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(((position.x - eye.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((position.y - eye.y) / (2f * orthographicSize) + 0.5f) * Screen.height, position.z - eye.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Material sharedMaterial { get; set; }

        // No material is shared between renderers here, so the renderer's own is its shared one.
        public Material material
        {
            // Unity returns a per-renderer copy of the shared material on first access; here no
            // copy is made.
            get { return sharedMaterial ?? (sharedMaterial = new Material()); }
        }

        // The mesh's bounds when a MeshFilter holds one, else a unit box, carried into the world.
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Bounds local = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                return EngineHost.ToWorld(transform, local);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public float GetFloat(string propertyName)
        {
            float value;
            return floats.TryGetValue(propertyName, out value) ? value : 0f;
        }

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }

        // Nothing reads an offset back, so none is kept.
        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];

        public int[] triangles { get; set; } = new int[0];

        public Vector2[] uv { get; set; } = new Vector2[0];

        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0)
                {
                    return new Bounds();
                }
                Bounds b = new Bounds(vertices[0], Vector3.zero);
                foreach (Vector3 v in vertices)
                {
                    b.Encapsulate(v);
                }
                return b;
            }
        }
    }

    public class Texture2D : Object
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; private set; }

        public int height { get; private set; }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            pixels = (Color[])colors.Clone();
        }

        public void Apply()
        {
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Play and Stop do nothing in this stub, while in Unity they start and stop particle
        /// emission.
        /// </summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public class Animator : Component
    {
    }

    public class BoxCollider : Component
    {
        public bool enabled { get; set; } = true;

        public Vector3 size { get; set; } = Vector3.one;

        public Bounds bounds
        {
            get { return EngineHost.ToWorld(transform, new Bounds(Vector3.zero, size)); }
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here, unlike Unity, where length is the clip's real
        /// duration. So isPlaying below turns false after that second unless loop is set.
        /// </summary>
        public float length { get; } = 1f;
    }

    public class AudioSource : Component
    {
        bool playing;
        float startTime;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume { get; set; } = 1f;

        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            playing = true;
            startTime = Time.time;
            EngineHost.Log("sound: " + clip.name);
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
