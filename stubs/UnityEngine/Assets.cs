// A plain stand-in for the Unity engine (UnityEngine): Resources with the stand-in's own prefab
// format, textures (PNG through StbImageSharp / StbImageWriteSharp), audio and particle flags, WWW,
// the camera and mesh raycasts; only the members the game's files call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>From &lt;dataPath&gt;/Resources: .prefab, .json/.txt, .png, .wav; null when missing.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = System.IO.Path.Combine(Application.dataPath, "Resources", path);
            Object asset = null;
            if (typeof(T) == typeof(TextAsset))
            {
                asset = Cached(file + ".json", f => new TextAsset(File.ReadAllText(f))) ?? Cached(file + ".txt", f => new TextAsset(File.ReadAllText(f)));
            }
            else if (typeof(Texture).IsAssignableFrom(typeof(T)))
            {
                asset = Cached(file + ".png", f => Texture2D.FromPNG(File.ReadAllBytes(f)));
            }
            else if (typeof(T) == typeof(AudioClip))
            {
                asset = Cached(file + ".wav", f => new AudioClip());
            }
            else
            {
                asset = Cached(file + ".prefab", f => Prefab.Load(f));
                if (asset != null && typeof(T) != typeof(GameObject)) asset = ((GameObject)asset).GetComponent(typeof(T));
            }
            if (asset != null) asset.name = System.IO.Path.GetFileName(path);
            return asset as T;
        }

        private static Object Cached(string file, Func<string, Object> load)
        {
            if (!cache.TryGetValue(file, out Object asset) && File.Exists(file))
            {
                asset = cache[file] = load(file);
            }
            return asset;
        }

        /// <summary>
        /// This is empty here, while Unity unloads assets that nothing references and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    /// <summary>
    /// The stand-in's prefab format, a node a line, parents first, every node a RectTransform:
    /// <c>path/of/node: Component ... member=value</c>. The first line is the root (its name), the
    /// other paths are relative to it. A value sets the public member of that name on the node's
    /// components, its RectTransform or GameObject (<c>active=false</c>), by the member's type:
    /// number, bool, text, <c>x,y</c>, <c>r,g,b,a</c>, or a node path (<c>.</c> the root) for Transform members.
    /// </summary>
    internal static class Prefab
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static GameObject Load(string file)
        {
            List<string> lines = new List<string>();
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim().Length > 0 && !line.StartsWith("#")) lines.Add(line);
            }
            GameObject asset = Build(lines.ToArray(), true);
            asset.prefabLines = lines.ToArray();
            return asset;
        }

        internal static GameObject Build(string[] lines, bool isAsset)
        {
            Dictionary<string, GameObject> nodes = new Dictionary<string, GameObject>();
            List<Action> links = new List<Action>();
            GameObject root = null;
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                string path = line.Substring(0, colon);
                int slash = path.LastIndexOf('/');
                GameObject go = new GameObject(path.Substring(slash + 1), true, isAsset);
                if (root == null)
                {
                    root = go;
                    path = ".";
                }
                else
                {
                    go.transform.AttachInPrefab((slash < 0 ? root : nodes[path.Substring(0, slash)]).transform);
                }
                nodes[path] = go;
                List<string> values = new List<string>();
                foreach (string token in line.Substring(colon + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    if (token.Contains('=')) values.Add(token);
                    else go.AddComponentSilently(FindType(token));
                }
                foreach (string value in values)
                {
                    Assign(go, value.Substring(0, value.IndexOf('=')), value.Substring(value.IndexOf('=') + 1), nodes, links);
                }
            }
            links.ForEach(link => link());
            return root;
        }

        private static void Assign(GameObject go, string member, string value, Dictionary<string, GameObject> nodes, List<Action> links)
        {
            if (member == "active")
            {
                go.SetActive(bool.Parse(value));
                return;
            }
            foreach (Component component in go.components)
            {
                MemberInfo[] found = component.GetType().GetMember(member, BindingFlags.Public | BindingFlags.Instance);
                if (found.Length == 0) continue;
                FieldInfo field = found[0] as FieldInfo;
                PropertyInfo property = found[0] as PropertyInfo;
                Type type = field != null ? field.FieldType : property.PropertyType;
                Action<object> set = v => { if (field != null) field.SetValue(component, v); else property.SetValue(component, v); };
                if (typeof(Component).IsAssignableFrom(type)) links.Add(() => set(nodes[value].GetComponent(type)));
                else set(Convert(value, type));
                return;
            }
            throw new FormatException("prefab: no member " + member + " on " + go.name);
        }

        private static object Convert(string value, Type type)
        {
            if (type == typeof(string)) return value;
            if (type == typeof(bool)) return bool.Parse(value);
            if (type.IsEnum) return Enum.Parse(type, value);
            float[] f = Array.ConvertAll(value.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
            if (type == typeof(Vector2)) return new Vector2(f[0], f[1]);
            if (type == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
            if (type == typeof(Color)) return new Color(f[0], f[1], f[2], f[3]);
            return System.Convert.ChangeType(f[0], type, CultureInfo.InvariantCulture);
        }

        private static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type found)) return found;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                foreach (Type type in all)
                {
                    if (type != null && type.Name == name && typeof(Component).IsAssignableFrom(type)) return types[name] = type;
                }
            }
            throw new FormatException("prefab: no component " + name);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }

        internal TextAsset(string text)
        {
            this.text = text;
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public virtual int width { get; }
        public virtual int height { get; }
    }

    /// <summary>RGBA pixels, row 0 at the bottom as in Unity.</summary>
    public class Texture2D : Texture
    {
        private readonly int w;
        private readonly int h;
        internal readonly byte[] pixels;

        /// <summary>
        /// textureFormat and mipChain are ignored, and every texture holds four bytes a pixel.
        /// Unity sizes the data by format, so here even RGB24 needs w*h*4 bytes in
        /// LoadRawTextureData.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w = width;
            h = height;
            pixels = new byte[w * h * 4];
        }

        public override int width => w;
        public override int height => h;

        public void SetPixel(int x, int y, Color color)
        {
            Color32 c = color;
            int i = (y * w + x) * 4;
            pixels[i] = c.r;
            pixels[i + 1] = c.g;
            pixels[i + 2] = c.b;
            pixels[i + 3] = c.a;
        }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped here; Unity clamps or repeats them by
            // the texture's wrap mode.
            int i = (Math.Clamp(y, 0, h - 1) * w + Math.Clamp(x, 0, w - 1)) * 4;
            return new Color32(pixels[i], pixels[i + 1], pixels[i + 2], pixels[i + 3]);
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * w - 0.5f, y = v * h - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color bottom = Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color top = Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Lerp(bottom, top, fy);
        }

        private static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public void LoadRawTextureData(byte[] data)
        {
            if (data.Length < pixels.Length) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            Buffer.BlockCopy(data, 0, pixels, 0, pixels.Length);
        }

        /// <summary>
        /// This is empty here, while Unity's Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>The renderer's: nothing is drawn here, so the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(Flip(pixels, w, h), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        internal static Texture2D FromPNG(byte[] png)
        {
            ImageResult image = ImageResult.FromMemory(png, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            Texture2D texture = new Texture2D(image.Width, image.Height, TextureFormat.RGBA32, false);
            Flip(image.Data, image.Width, image.Height).CopyTo(texture.pixels, 0);
            return texture;
        }

        /// <summary>PNG rows run top down, Unity's bottom up.</summary>
        private static byte[] Flip(byte[] data, int width, int height)
        {
            byte[] flipped = new byte[data.Length];
            for (int row = 0; row < height; row++)
            {
                Buffer.BlockCopy(data, row * width * 4, flipped, (height - 1 - row) * width * 4, width * 4);
            }
            return flipped;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Nothing is heard, and nothing clears isPlaying, while Unity turns it false when a clip
        /// that doesn't loop ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, while Unity's also turns false once the system
        /// finishes.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>file:// read at once, http(s) through HttpClient.</summary>
    public class WWW
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly Task<byte[]> download;
        private byte[] data;
        private string failure;

        public WWW(string url)
        {
            if (url.StartsWith("file://"))
            {
                try { data = File.ReadAllBytes(url.Substring("file://".Length)); }
                catch (Exception e) { failure = e.Message; }
            }
            else
            {
                download = http.GetByteArrayAsync(url);
            }
        }

        public bool isDone => download == null || download.IsCompleted;

        public string error
        {
            get
            {
                if (download != null && download.IsFaulted) return download.Exception.InnerException.Message;
                return failure;
            }
        }

        public byte[] bytes => data ?? (download != null && download.IsCompletedSuccessfully ? download.Result : new byte[0]);
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        /// <summary>
        /// This decodes the bytes as an image directly and does not give Unity's small
        /// question-mark texture for data that isn't an image.
        /// </summary>
        public Texture2D texture => Texture2D.FromPNG(bytes);
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; } = new Mesh();
    }

    public class Collider : Component { }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override void OnAdded()
        {
            sharedMesh = GetComponent<MeshFilter>()?.mesh;
        }
    }

    public static class Physics
    {
        /// <summary>Hits the triangles of active MeshColliders along the ray (+z), with the uv at the hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            foreach (Transform t in Host.All())
            {
                MeshCollider collider = t.GetComponent<MeshCollider>();
                if (collider == null || collider.sharedMesh == null || !t.gameObject.activeInHierarchy) continue;
                Mesh mesh = collider.sharedMesh;
                for (int i = 0; i + 2 < mesh.triangles.Length; i += 3)
                {
                    int ia = mesh.triangles[i], ib = mesh.triangles[i + 1], ic = mesh.triangles[i + 2];
                    Vector2 a = t.TransformPoint(mesh.vertices[ia]), b = t.TransformPoint(mesh.vertices[ib]), c = t.TransformPoint(mesh.vertices[ic]);
                    Vector2 p = ray.origin;
                    float area = (b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y);
                    if (area == 0) continue;
                    // the weights of b, c and a
                    float wb = ((c.x - p.x) * (a.y - p.y) - (a.x - p.x) * (c.y - p.y)) / area;
                    float wc = ((a.x - p.x) * (b.y - p.y) - (b.x - p.x) * (a.y - p.y)) / area;
                    float wa = 1 - wb - wc;
                    if (wa < 0 || wb < 0 || wc < 0) continue;
                    hit.collider = collider;
                    hit.textureCoord = mesh.uv[ia] * wa + mesh.uv[ib] * wb + mesh.uv[ic] * wc;
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>Screen (x, y) is world (x - width/2, y - height/2); it looks along +z.</summary>
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // This gives the first active camera in Host.All, whatever its tag; Unity's
                // Camera.main needs an enabled camera tagged MainCamera.
                foreach (Transform t in Host.All())
                {
                    Camera camera = t.GetComponent<Camera>();
                    if (camera != null && t.gameObject.activeInHierarchy) return camera;
                }
                return null;
            }
        }

        internal static Vector3 ScreenToWorld(Vector2 screen) => new Vector3(screen.x - Screen.width / 2f, screen.y - Screen.height / 2f, 0);

        /// <summary>
        /// This uses the fixed mapping above and ignores this camera's transform and projection,
        /// which Unity's ScreenPointToRay applies.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorld(position) + new Vector3(0, 0, -1000), Vector3.forward);

        /// <summary>
        /// This is fixed as well: z passes through unchanged, where Unity gives the distance from
        /// the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) => new Vector3(position.x + Screen.width / 2f, position.y + Screen.height / 2f, position.z);
    }
}
