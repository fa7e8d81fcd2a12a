using UnityEngine;

namespace Egg.Puke
{
    /// <summary>
    /// A puke stain stuck to the world, placed by a WorldPukeParent.
    /// </summary>
    public class WorldPuke : MonoBehaviour
    {
        public PukeType pukeType;
        public Vector2 velocity;

        Renderer[] _renderers;

        Renderer[] renderers
        {
            get { return _renderers ?? (_renderers = GetComponentsInChildren<Renderer>(true)); }
        }

        void Start()
        {
            // The splatter trails the way the puke was flying along the surface.
            if (transform.InverseTransformDirection(velocity).x < 0)
            {
                Vector3 scale = transform.localScale;
                scale.x = -scale.x;
                transform.localScale = scale;
            }
        }

        public void SetMaterial(Material material)
        {
            foreach (Renderer r in renderers)
            {
                r.sharedMaterial = material;
            }
        }

        public void SetRenderOrder(string layer, int order)
        {
            foreach (Renderer r in renderers)
            {
                r.sortingLayerName = layer;
                r.sortingOrder = order;
            }
        }
    }
}
