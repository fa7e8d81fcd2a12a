// Stand-in for the Unity engine: renderers, materials, meshes, sprites and cameras as plain holders (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public class Shader : Object
    {
        internal static readonly Dictionary<string, float> globals = new Dictionary<string, float>();
        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
        public static float GetGlobalFloat(string name) { float v; return globals.TryGetValue(name, out v) ? v : 0f; }
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Shader shader;
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; values = new Dictionary<string, object>(source.values); name = source.name; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get; set; }
        public void SetColor(string name, Color value) { values[name] = value; }
        public Color GetColor(string name) { object v; return values.TryGetValue(name, out v) ? (Color)v : Color.white; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { object v; return values.TryGetValue(name, out v) ? (float)v : 0f; }
        public bool HasProperty(string name) { return true; }
    }

    public class ShaderVariantCollection : Object
    {
        public bool isWarmedUp { get; private set; }
        public void WarmUp() { isWarmedUp = true; }
    }

    public class Texture : Object { public int width, height; }
    public class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Bounds bounds;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public Bounds bounds;
        public void MarkDynamic() { }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public int sortingLayerID;
        public Material sharedMaterial;
        public Material[] sharedMaterials { get { return new[] { sharedMaterial }; } set { sharedMaterial = value.Length > 0 ? value[0] : null; } }
        public Material material { get { return sharedMaterial ?? (sharedMaterial = new Material()); } set { sharedMaterial = value; } }
        public Material[] materials { get { return new[] { material }; } set { sharedMaterials = value; } }
        public bool receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }
    public class TrailRenderer : Renderer { public float time; public void Clear() { } }

    public class LineRenderer : Renderer
    {
        public int positionCount;
        private readonly List<Vector3> positions = new List<Vector3>();
        public void SetPosition(int index, Vector3 position) { while (positions.Count <= index) positions.Add(Vector3.zero); positions[index] = position; }
        public Vector3 GetPosition(int index) { return index < positions.Count ? positions[index] : Vector3.zero; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public override Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(sprite != null ? sprite.bounds.size : Vector3.one, transform.lossyScale)); } }
    }

    public struct SortingLayer
    {
        public int id;
        public string name;
        public static SortingLayer[] layers { get { return new[] { new SortingLayer { id = 0, name = "Default" } }; } }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>Orthographic maths of a camera on the 1280x720 screen; nothing renders.</summary>
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
        public int cullingMask = -1;
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = transform.InverseTransformPoint(p);
            return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            return transform.TransformPoint(new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z)); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
    }

    /// <summary>3D box collider: a data holder (the game's physics is 2D).</summary>
    public class BoxCollider : Component
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
        public bool isTrigger;
        public bool enabled = true;
    }
}
