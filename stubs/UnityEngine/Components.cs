// Stands in for the Unity engine (no engine runs here): the camera, renderers, materials, textures,
// sprites, TextMesh and Rigidbody2D, kept as plain state (nothing is drawn or simulated).
using System;
using System.Collections.Generic;
using EngineStandIn;

namespace UnityEngine
{
    /// <summary>A camera looking along its forward axis; orthographic projection, aspect from Screen.</summary>
    public class Camera : Behaviour
    {
        private float _orthographicSize = 5f;
        private float _nearClipPlane = 0.3f;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.LiveObjects)
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled) return camera;
                }
                return null;
            }
        }

        public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>Viewport (0..1, 0..1, distance from the camera) to world.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = _orthographicSize;
            float halfWidth = _orthographicSize * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>World to viewport; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = _orthographicSize;
            float halfWidth = _orthographicSize * aspect;
            return new Vector3(local.x / (2f * halfWidth) + 0.5f, local.y / (2f * halfHeight) + 0.5f, local.z);
        }

        /// <summary>Screen pixel (z the distance from the camera) to world.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z);
        }

        /// <summary>A ray from the near plane at that pixel along the camera's forward axis (the pixel's z is ignored).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, _nearClipPlane));
            return new Ray(origin, transform.forward);
        }
    }

    public class Material : Object
    {
        private Color _color = Color.white;

        public Material(Shader shader) { name = shader != null ? shader.name : ""; }

        public Material(Material source)
        {
            _color = source._color;
            name = source.name;
        }

        public Color color { get { return _color; } set { _color = value; } }

        public void SetColor(string propertyName, Color value)
        {
            if (propertyName == "_Color") _color = value;
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();

        private Shader() { }

        /// <summary>The shader of that name (one object per name).</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!Shaders.TryGetValue(name, out shader))
            {
                shader = new Shader { name = name };
                Shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Texture : Object
    {
        protected int _width;
        protected int _height;

        public virtual int width { get { return _width; } set { _width = value; } }
        public virtual int height { get { return _height; } set { _height = value; } }
    }

    /// <summary>A texture whose pixels are kept in memory (those never set are white).</summary>
    public class Texture2D : Texture
    {
        private readonly Dictionary<int, Color> _pixels = new Dictionary<int, Color>();

        public Texture2D(int width, int height)
        {
            _width = width;
            _height = height;
        }

        /// <summary>Outside the texture: nothing is set.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= _width || y >= _height) return;
            _pixels[y * _width + x] = color;
        }

        /// <summary>Outside the texture: the nearest border pixel.</summary>
        public Color GetPixel(int x, int y)
        {
            x = Math.Min(Math.Max(x, 0), _width - 1);
            y = Math.Min(Math.Max(y, 0), _height - 1);
            Color color;
            return _pixels.TryGetValue(y * _width + x, out color) ? color : Color.white;
        }

        public void Apply() { }

        public void Apply(bool updateMipmaps) { }
    }

    public class Sprite : Object
    {
        private Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture != null ? texture.name : "" };
        }
    }

    /// <summary>Base of the renderers: enabled, material and the world box it covers.</summary>
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material _material;
        [NonSerialized] private bool _ownsMaterial;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        /// <summary>The renderer's own material (copied from the shared one on first use, as the engine does).</summary>
        public Material material
        {
            get
            {
                if (_material == null) { _material = new Material(Shader.Find("Sprites/Default")); _ownsMaterial = true; }
                else if (!_ownsMaterial) { _material = new Material(_material); _ownsMaterial = true; }
                return _material;
            }
            set { _material = value; _ownsMaterial = false; }
        }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>The world box of the local rectangle (xMin..xMax, yMin..yMax) at z 0 of this transform.</summary>
        internal Bounds WorldBox(float xMin, float yMin, float xMax, float yMax)
        {
            Bounds box = new Bounds(transform.TransformPoint(new Vector3(xMin, yMin, 0f)), Vector3.zero);
            box.Encapsulate(transform.TransformPoint(new Vector3(xMax, yMin, 0f)));
            box.Encapsulate(transform.TransformPoint(new Vector3(xMin, yMax, 0f)));
            box.Encapsulate(transform.TransformPoint(new Vector3(xMax, yMax, 0f)));
            return box;
        }
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite _sprite;
        private Color _color = Color.white;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
        public Color color { get { return _color; } set { _color = value; } }

        /// <summary>A one-unit square centred on the transform.</summary>
        public override Bounds bounds { get { return WorldBox(-0.5f, -0.5f, 0.5f, 0.5f); } }
    }

    /// <summary>The renderer of a TextMesh: as wide as its text.</summary>
    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                TextMesh text = GetComponent<TextMesh>();
                return text == null ? base.bounds : text.LocalBox(this);
            }
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[2];
        private bool _useWorldSpace = true;
        private Color _startColor = Color.white;
        private Color _endColor = Color.white;
        private float _startWidth = 1f;
        private float _endWidth = 1f;

        public bool useWorldSpace { get { return _useWorldSpace; } set { _useWorldSpace = value; } }
        public Color startColor { get { return _startColor; } set { _startColor = value; } }
        public Color endColor { get { return _endColor; } set { _endColor = value; } }
        public float startWidth { get { return _startWidth; } set { _startWidth = value; } }
        public float endWidth { get { return _endWidth; } set { _endWidth = value; } }

        public int positionCount
        {
            get { return _positions.Length; }
            set { Array.Resize(ref _positions, Math.Max(0, value)); }
        }

        public void SetVertexCount(int count) { positionCount = count; }

        public void SetWidth(float start, float end) { _startWidth = start; _endWidth = end; }

        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }

        public Vector3 GetPosition(int index) { return _positions[index]; }

        public void SetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, _positions.Length);
            Array.Copy(positions, _positions, n);
        }

        public override Bounds bounds
        {
            get
            {
                if (_positions.Length == 0) return base.bounds;
                Bounds box = new Bounds(World(_positions[0]), Vector3.zero);
                foreach (Vector3 p in _positions) box.Encapsulate(World(p));
                return box;
            }
        }

        private Vector3 World(Vector3 p) { return _useWorldSpace ? p : transform.TransformPoint(p); }
    }

    public class TrailRenderer : Renderer
    {
        private float _time = 5f;
        private float _startWidth = 1f;

        public float time { get { return _time; } set { _time = value; } }
        public float startWidth { get { return _startWidth; } set { _startWidth = value; } }
    }

    /// <summary>3D text; adding it adds its MeshRenderer, whose bounds follow the text.</summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        private string _text = "";
        private Color _color = Color.white;
        private float _characterSize = 1f;

        public string text { get { return _text; } set { _text = value ?? ""; } }
        public Color color { get { return _color; } set { _color = value; } }
        public float characterSize { get { return _characterSize; } set { _characterSize = value; } }

        /// <summary>
        /// The text's box: its longest line's characters times half the character size wide, its lines times the
        /// character size high, its upper left corner at the transform, in world space.
        /// </summary>
        internal Bounds LocalBox(Renderer renderer)
        {
            string[] lines = _text.Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Math.Max(longest, line.TrimEnd('\r').Length);
            float width = longest * _characterSize * 0.5f;
            float height = lines.Length * _characterSize;
            return renderer.WorldBox(0f, -height, width, 0f);
        }
    }

    public enum ForceMode2D { Impulse = 1 }

    /// <summary>The body's settings only: nothing is simulated, forces are taken and ignored.</summary>
    public class Rigidbody2D : Component
    {
        private float _gravityScale = 1f;
        private bool _useAutoMass;

        public float gravityScale { get { return _gravityScale; } set { _gravityScale = value; } }
        public bool useAutoMass { get { return _useAutoMass; } set { _useAutoMass = value; } }

        public void AddForce(Vector2 force, ForceMode2D mode) { }

        public void AddTorque(float torque, ForceMode2D mode) { }
    }
}
