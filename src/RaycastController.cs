using UnityEngine;

/// <summary>
/// Base of Controller2D: keeps the origins of its collision rays at the corners of the box
/// collider, inset by skinWidth, and spreads the horizontal and vertical rays evenly over it.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class RaycastController : MonoBehaviour
{
    public struct RaycastOrigins
    {
        public Vector2 topLeft, topRight;
        public Vector2 bottomLeft, bottomRight;
    }

    public LayerMask collisionMask;
    public float skinWidth = .015f;
    public int horizontalRayCount = 4;
    public int verticalRayCount = 4;

    [HideInInspector]
    public float horizontalRaySpacing;
    [HideInInspector]
    public float verticalRaySpacing;
    [HideInInspector]
    public BoxCollider2D collider;
    [HideInInspector]
    public RaycastOrigins raycastOrigins;

    protected virtual void Awake()
    {
        collider = GetComponent<BoxCollider2D>();
    }

    public virtual void Start()
    {
        CalculateRaySpacing();
    }

    /// <summary>
    /// Also refreshes the spacing, so rays stay on the collider when the character is rescaled.
    /// </summary>
    public void UpdateRaycastOrigins()
    {
        Bounds bounds = GetInsetBounds();

        raycastOrigins.bottomLeft = new Vector2(bounds.min.x, bounds.min.y);
        raycastOrigins.bottomRight = new Vector2(bounds.max.x, bounds.min.y);
        raycastOrigins.topLeft = new Vector2(bounds.min.x, bounds.max.y);
        raycastOrigins.topRight = new Vector2(bounds.max.x, bounds.max.y);

        SetRaySpacing(bounds);
    }

    /// <summary>
    /// At least two rays a side, one at each corner: 4 rays over a height of 1.5 are 0.5 apart.
    /// </summary>
    public void CalculateRaySpacing()
    {
        SetRaySpacing(GetInsetBounds());
    }

    private void SetRaySpacing(Bounds bounds)
    {
        horizontalRayCount = Mathf.Max(horizontalRayCount, 2);
        verticalRayCount = Mathf.Max(verticalRayCount, 2);

        horizontalRaySpacing = bounds.size.y / (horizontalRayCount - 1);
        verticalRaySpacing = bounds.size.x / (verticalRayCount - 1);
    }

    private Bounds GetInsetBounds()
    {
        Bounds bounds = collider.bounds;
        bounds.size -= Vector3.one * (skinWidth * 2);
        return bounds;
    }
}
