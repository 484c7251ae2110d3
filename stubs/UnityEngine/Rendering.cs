// Stand-in for UnityEngine (Unity's engine): renderers, sprites, textures, materials, cameras and canvases.
// Nothing is drawn: they hold the values the game sets, which player/ prints.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool Enabled = true;
        [SerializeField] Material SharedMaterial;

        public bool enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        public Material material
        {
            // Returns the shared material itself, while Unity's material getter gives the renderer
            // its own copy on first use, so that edits made through it do not reach other
            // renderers.
            get { return SharedMaterial; }
            set { SharedMaterial = value; }
        }

        public int sortingOrder { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class TrailRenderer : Renderer
    {
        public bool emitting { get; set; } = true;
        public float time { get; set; } = 5f;

        public void Clear()
        {
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        [NonSerialized] Color[] Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            Pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            // Out-of-range coordinates are dropped here, while Unity clamps or repeats them
            // according to wrapMode.
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                Pixels[y * width + x] = color;
            }
        }

        public Color GetPixel(int x, int y)
        {
            // Always clamps here, whatever wrapMode holds, while Unity repeats the coordinates
            // when wrapMode is Repeat, which is the default.
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return Pixels[y * width + x];
        }

        public void Apply()
        {
        }
    }

    /** Art is a blank placeholder: a name and a size. */
    public class Sprite : Object
    {
        public float pixelsPerUnit { get; set; } = 100f;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!Ids.TryGetValue(name, out int id))
            {
                id = Ids.Count + 1;
                Ids[name] = id;
            }
            return id;
        }
    }

    public class Material : Object
    {
        [NonSerialized] Dictionary<int, Color> Colors = new Dictionary<int, Color>();
        [NonSerialized] Dictionary<int, Texture> Textures = new Dictionary<int, Texture>();
        [NonSerialized] Dictionary<int, float> Floats = new Dictionary<int, float>();

        public Material()
        {
        }

        /// <summary>
        /// The shader argument is not stored here, unlike Unity, where the new material uses that
        /// shader.
        /// </summary>
        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            Colors = new Dictionary<int, Color>(source.Colors);
            Textures = new Dictionary<int, Texture>(source.Textures);
            Floats = new Dictionary<int, float>(source.Floats);
            name = source.name;
        }

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int id, Color value) => Colors[id] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int id) => Colors.TryGetValue(id, out Color c) ? c : Color.white;
        public void SetTexture(string name, Texture value) => Textures[Shader.PropertyToID(name)] = value;
        public void SetTexture(int id, Texture value) => Textures[id] = value;
        public void SetInt(string name, int value) => Floats[Shader.PropertyToID(name)] = value;
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /** The first enabled camera tagged MainCamera. */
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float planeDistance { get; set; } = 100f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class TextAsset : Object
    {
        [SerializeField] string Text = "";

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            Text = text;
        }

        public string text => Text;
    }

    public struct LayerMask
    {
        static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Character1", "Character2", "GameFX" };

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(Names, layerName);
        }
    }

    /** The layer collision matrix: every pair collides unless the project set it to ignore. */
    public static class Physics
    {
        static readonly HashSet<(int, int)> Ignored = new HashSet<(int, int)>();

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return Ignored.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
        }
    }

    [Serializable]
    public class RectOffset
    {
        public int top;
        public int bottom;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
}
