// Stand-in for the Unity engine: renderers, materials, meshes, sprites and cameras as plain holders (nothing is drawn).

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { On = 1 }
}

namespace UnityEngine
{
    public class Shader : Object
    {
        public static void SetGlobalFloat(string name, float value) { }
    }

    public class Material : Object
    {
        public void SetColor(string name, Color value) { }
    }

    public class ShaderVariantCollection : Object
    {
        public void WarmUp() { }
    }

    public class Sprite : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public void MarkDynamic() { }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Unity's mesh getter copies the shared mesh for this object on first use. Here it returns
        /// sharedMesh itself and makes an empty one only when none is set.
        /// </summary>
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material sharedMaterial;
        /// <summary>
        /// Likewise material gives sharedMaterial itself, not a copy for this renderer as Unity
        /// does.
        /// </summary>
        public Material material { get { return sharedMaterial ?? (sharedMaterial = new Material()); } set { sharedMaterial = value; } }
        public bool receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public void SetPosition(int index, Vector3 position) { }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public struct SortingLayer
    {
        public string name;
        public static SortingLayer[] layers { get { return new[] { new SortingLayer { name = "Default" } }; } }
    }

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

        public float orthographicSize = 5f;
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            return transform.TransformPoint(new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z));
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z)); }
    }

    /// <summary>3D box collider: a data holder (the game's physics is 2D).</summary>
    public class BoxCollider : Component
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }
}
