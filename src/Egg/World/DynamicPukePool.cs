/*
 * Draws and simulates a puke pool inside four corner transforms. Its mesh has a bottom edge along
 * the bottom corners and a surface at FillValue height, wobbled by a row of damped springs. Puke
 * collisions change the type, splash the surface and raise FillValue. FixedUpdate runs the springs
 * and rebuilds the surface vertices, while LateUpdate reshapes the colliders and carries
 * passengers by the change in level. Setup waits in Init until GameManager exists, since material
 * and spring settings come from its puke database, and nothing simulates before that.
 */
using UnityEngine;
using System.Collections.Generic;
using Egg.CharacterController;
using Egg.Puke;
using Egg.World;
using Egg.Messages;
using Egg.Managers;

namespace Egg.World
{
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class DynamicPukePool : MovingGameObject, IRespawnable
{
    //Corners of the pool
    public Transform topLeft, topRight, bottomRight, bottomLeft;
    /// <summary>
    /// Passed to each passenger's MoveByPlatform as the collider they ride on.
    /// </summary>
    public Collider2D physsicsCollider;

    [ExposeProperty]
    public int passengerCount { get { return passengers.Count; } }
    /// <summary>
    /// Controller2D objects inside the trigger, added once each on enter and removed on exit.
    /// </summary>
    List<Controller2D> passengers = new List<Controller2D>(5);

    /// <summary>
    /// topOffsett and minActivationHeight are entered in units and stored in the hidden fields
    /// divided by the pool height, as fill fractions; minimumFillColliderValue is already a
    /// fraction.
    /// </summary>
    [System.Serializable]
    public class ColliderConfig
    {
        public PolygonCollider2D collider;
        public float topOffsett;
        public float minActivationHeight;
        [HideInInspector]public float _topOffsett;
        [HideInInspector]public float _minActivationHeight;
        public float minimumFillColliderValue;
    }
    public ColliderConfig[] colliders;
    Vector2[] colliderVerts = new Vector2[4];

    /// <summary>
    /// With pukePerUnit 100 and a pool height of 2, each puke collision adds 1/200 to FillValue, so
    /// 200 hits fill it.
    /// </summary>
    public float pukePerUnit = 100;
    
    #region meshData
    [SerializeField]
    private PukeType _type;
    
    [SerializeField]
    [HideInInspector]
    private int _topSegments = 10;
    [ExposeProperty]
    public int topSegments
    {
        get
        {
            return _topSegments;
        }
        set
        {
            if (_topSegments == value)
            {
                return;
            }
            // Keeps the bottom count at or below the top count, so ratio in SetupMesh stays at
            // most 1, then rebuilds every array and the mesh.
            _topSegments = Mathf.Clamp(value, 1, 512);
            _bottomSegments = Mathf.Clamp(_bottomSegments, 1, _topSegments);
            SetupMesh();
        }
    }

    [SerializeField]
    [HideInInspector]
    private int _bottomSegments = 10;
    [ExposeProperty]
    public int bottomSegments
    {
        get
        {
            return _bottomSegments;
        }
        set
        {
            if (_bottomSegments == value)
            {
                return;
            }
            _bottomSegments = Mathf.Clamp(value, 1, _topSegments);
            SetupMesh();
        }
    }

    float percentPerPuke;

    /// <summary>
    /// One entry per surface vertex: wave offset, its velocity and acceleration; the delta arrays
    /// hold each pass's neighbour pull in FixedUpdate.
    /// </summary>
    float[] ypositions;
    float[] velocities;
    float[] accelerations;
    float[] leftDeltas;
    float[] rightDeltas;
    public PoolPhysicsData physicsData;

    Mesh mesh;
    Vector3[] verts;
    Vector3[] colverts;

    #endregion //Mesh variables
    public PukeType pukeType { get { return _type; } }

    [ButtonAttribute(ButtonAttribute.Mode.Allways)]
    private void ResetPositions()
    {
        // Clears the waves only, leaving FillValue and the mesh shape as they are.
        for (int i = 0; i <= _topSegments; i++)
        {
            ypositions[i] = 0;
            velocities[i] = 0;
            accelerations[i] = 0;
        }
    }

    Vector3 tl, tr, bl, br, rawtl, rawtr, rawbl, rawbr;
    [ButtonAttribute(ButtonAttribute.Mode.Allways)]
    private void SetupMesh()
    {
        rawtl = topLeft.localPosition;
        rawtr = topRight.localPosition;
        rawbl = bottomLeft.localPosition;
        rawbr = bottomRight.localPosition;

        bottomNorm = new Vector3(-(rawbr - rawbl).y, (rawbr - rawbl).x).normalized;

        colliderVerts[0] = rawbl;
        colliderVerts[1] = rawbr;

        // The flat band runs from the higher bottom corner to the lower top corner, so height is
        // the span the surface can rise through inside both side edges.
        float minHeight = Mathf.Max(rawbl.y, rawbr.y);
        float maxHeight = Mathf.Min(rawtl.y, rawtr.y);

        height = (maxHeight - minHeight);
        percentPerPuke =  1f / (pukePerUnit * height);

        foreach(var s in colliders)
        {
            s._topOffsett = s.topOffsett / height;
            s._minActivationHeight = s.minActivationHeight / height;
        }
        Vector3 ldiff = rawtl - rawbl;
        Vector3 rdiff = rawtr - rawbr;

        // Points on the left and right side edges at those heights, clamped to the edge ends; e.g.
        // with rawbl.y 0 and rawbr.y 1, bl is the point on the left edge at y 1.
        bl = rawbl + (ldiff) * Mathf.Clamp01((minHeight - rawbl.y) / ldiff.y);
        br = rawbr + (rdiff) * Mathf.Clamp01((minHeight - rawbr.y) / rdiff.y);
        tl = rawbl + (ldiff) * Mathf.Clamp01((maxHeight - rawbl.y) / ldiff.y);
        tr = rawbr + (rdiff) * Mathf.Clamp01((maxHeight - rawbr.y) / rdiff.y);

        // Vertex layout: indices 0 to _bottomSegments run along the bottom from left to right, and
        // the next _topSegments + 1 form the surface from left to right.
        verts = new Vector3[_topSegments + _bottomSegments + 2];
        colverts = new Vector3[_topSegments + _bottomSegments + 2];
        ypositions = new float[_topSegments + 1];
        velocities = new float[_topSegments + 1];
        accelerations = new float[_topSegments + 1];
        leftDeltas = new float[_topSegments + 1];
        rightDeltas = new float[_topSegments + 1];

        for (int i = 0; i <= _bottomSegments; i++)
        {
            float percent = (float)i / (float)_bottomSegments;
            verts[i] = Vector3.Lerp(rawbl, rawbr, percent);
            // The collider copy stores the bottom vertices in reverse order.
            colverts[(_bottomSegments) - i] = verts[i];
        }
        UpdateVerts();
        UpdateColliders();

        // Each top segment makes one triangle down to a bottom vertex and each bottom segment one
        // triangle up to a surface vertex, giving top + bottom triangles.
        int[] tris = new int[(_topSegments + _bottomSegments) * 3];

        int triIndex = 0;
        int smallIndex = (_bottomSegments + 1);
        float ratio = (float)_bottomSegments / (float)_topSegments;
        int prev = 0;
        int[] triends = new int[_bottomSegments];
        // This preset covers the last bottom segment when find never moves onto its end vertex.
        triends[_bottomSegments - 1] = _topSegments;
        // Top segment i fans to bottom vertex round(ratio * i), and triends records for each
        // bottom vertex the first top index past it; e.g. top 4 and bottom 2 pick bottom vertices
        // 0, 1, 1, 2 and leave triends as 1 and 3.
        for (int i = 0; i < _topSegments; i++)
        {
            tris[triIndex++] = smallIndex + i;
            tris[triIndex++] = smallIndex + i + 1;
            int find = (int)(ratio * i + .5f);
            tris[triIndex++] = find;
            if (find != prev)
            {
                triends[prev] = i;
                prev = find;
            }
        }

        // Fills the gaps under the fans: bottom segment i joins its two vertices to the surface
        // vertex recorded in triends.
        for (int i = 0; i < _bottomSegments; i++)
        {
            tris[triIndex++] = i + 1;
            tris[triIndex++] = i;
            tris[triIndex++] = smallIndex + triends[i];
        }

        mesh = new Mesh { vertices = verts, triangles = tris };
        // Marked dynamic because UpdateMesh rewrites the vertices every physics step.
        mesh.MarkDynamic();
        GetComponent<MeshFilter>().mesh = mesh;
    }

    //Custom Smoothy code so we can control the values
    Vector3 r, l;
    void UpdateVerts()
    {
        // r and l are the side-edge points at the current fill level, between the bottom and top
        // bands.
        r = Vector3.Lerp(br, tr, FillValue);
        l = Vector3.Lerp(bl, tl, FillValue);

		int smallIndex = (_bottomSegments + 1);
        for (int i = 0; i <= _topSegments; i++)
        {
            float percent = (float)i / (float)_topSegments;

            verts[smallIndex] = new Vector3(
                l.x * (1 - percent) + r.x * (percent),
                l.y * (1 - percent) + r.y * (percent) + (ypositions[i]),
                l.z * (1 - percent) + r.z * (percent));

            // A surface vertex is never placed below the straight line between the raw bottom
            // corners at that x fraction, so deep troughs or an empty pool stay on the floor.
            float actualy = rawbl.y * (1 - percent) + rawbr.y * (percent);
            if (verts[smallIndex].y < actualy)
            {
                verts[smallIndex].y = actualy;
            }
            colverts[smallIndex] = verts[smallIndex];
            smallIndex++;
        }
    }

    void UpdateColliders()
    {
        foreach(var c in colliders)
        {
            // Below the minimum, the collider's top edge stays at that minimum fill level; above
            // it, the edge follows the fill plus the offset.
            if (FillValue < c.minimumFillColliderValue)
            {
                colliderVerts[2] = Vector3.Lerp(br, tr, c.minimumFillColliderValue);
                colliderVerts[3] = Vector3.Lerp(bl, tl, c.minimumFillColliderValue);
                c.collider.SetPath(0, colliderVerts);
            }
            else
            {
                colliderVerts[2] = Vector3.Lerp(br, tr, FillValue + c._topOffsett);
                colliderVerts[3] = Vector3.Lerp(bl, tl, FillValue + c._topOffsett);
                c.collider.SetPath(0, colliderVerts);
            }
            // Each collider turns on only once the fill reaches its activation height.
            c.collider.enabled  = FillValue - c._minActivationHeight >= 0;
        }
    }

    void UpdateMesh()
    {
        UpdateVerts();
        mesh.vertices = verts;
        mesh.RecalculateBounds();
    }

    float _lastFillValue;

    [SerializeField]
    [HideInInspector]
    private float _fillValue;

    private float awakeFillValue;

    private bool initialized;
    
    Vector3 bottomNorm;

    float height;

    void LateUpdate()
    {
        // Tiny changes are skipped without updating _lastFillValue, so they add up until they pass
        // the threshold.
        if (Mathf.Abs(_lastFillValue - FillValue) < .0001f)
        {
            return;
        }

        UpdateColliders();

        float dif = FillValue - _lastFillValue;
        // Fill change as a distance; e.g. height 2 and a change from 0.5 to 0.505 lifts passengers
        // by 0.01.
        float movedElevation = height * dif;

        MovePassengers(new Vector2(0f, movedElevation));
        _lastFillValue = FillValue;
    }

    void MovePassengers(Vector2 velocity)
    {
        for (int i = 0; i < passengers.Count; i++)
        {
            passengers[i].MoveByPlatform(velocity, physsicsCollider, false);
        }
    }

    [ExposeProperty]
    public float FillValue
    {
        get
        {
            return _fillValue;
        }
        set
        {
            // The equality test uses the unclamped value; the stored value is then clamped to
            // 0..1.
            if (_fillValue == value)
            {
                return;
            }

            _fillValue = Mathf.Clamp01(value);

            // The sent flag is static, so this full message goes out at most once across all
            // pools.
            if (_fillValue == 1 && !_hasDispatchedFullMessage)
            {
                _hasDispatchedFullMessage = true;
                SollaVik.Messenger.Dispatch(_fullMsg);
            }
        }
    }

    private static bool _hasDispatchedFullMessage = false;
    private static NPoolFull _fullMsg = new NPoolFull();
    
    private static CTriggerPlayerPoolBounce playerBounceMsg = new CTriggerPlayerPoolBounce();

    void OnTriggerEnter2D(Collider2D other)
    {
        // The same sticky bounce BounceTrigger sends, here on touching the pool itself.
        if (other.gameObject.CompareTag("Player") && pukeType == PukeType.Sticky)
        {
            playerBounceMsg.fillValue = FillValue;
            SollaVik.Messenger.Dispatch(playerBounceMsg);
        }
        
        Controller2D controller = other.GetComponent<Controller2D>();
        if (controller == null)
        {
            return;
        }

        if (other.GetComponent<Character>() != null)
        {
            // Characters splash at three times their velocity; other controllers only become
            // passengers.
            Splash(other.transform.position, other.GetComponent<Character>().velocity * 3f);
        }

        if (!passengers.Contains(controller))
        {
            passengers.Add(controller);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        Controller2D controller = other.GetComponent<Controller2D>();
        if (controller == null)
        {
            return;
        }

        if (passengers.Contains(controller))
        {
            passengers.Remove(controller);
        }
    }

    public void OnPukeCollide(NPukeCollision msg)
    {
        // The type is set first, so the splash uses the new type's hitForce.
        SetPukeType(msg.pukeType);
        Splash(msg.position, msg.velocity);
        FillValue += percentPerPuke;
    }

    void SetPukeType(PukeType type, bool force = false)
    {
        if (!force && type == _type)
        {
            return;
        }

        _type = type;
        
        // Material and spring settings come from GameManager's puke database, so this needs
        // GameManager to exist.
        PukeDatabase.PukeData cur = MonoSingleton<GameManager>.instance.pukeDatabase[_type];
        GetComponent<MeshRenderer>().material = cur.poolMaterial;
        physicsData = cur.PoolPhysics;
    }
    
    protected void Awake()
    {
        // Read back by Respawn.
        awakeFillValue = _fillValue;
    }

    protected override void Start()
    {
        Init();
        base.Start();
    }
    
    void Init()
    {
        if (initialized)
        {
            return;
        }

        // Until GameManager is loaded, Init retries from the loaded message; the initialized flag
        // makes any later call do nothing.
        if (!GameManager.HasInstance)
        {
            SollaVik.Messenger.AddListener<NGameManagerLoaded>((msg) =>
                                                                 {
                                                                     Init();
                                                                 });
            return;
        }
        
        SetupMesh();
        SetPukeType(_type, true);

        initialized = true;
    }
    private void FixedUpdate()
    {
        if (!initialized)
        {
            return;
        }
        // Each surface point is a damped spring pulled back to zero offset; the height moves by
        // the old velocity before the velocity takes the acceleration, once per fixed step with no
        // time scaling.
        for (int i = 0; i <= _topSegments; i++)
        {
            //Hooks law
            float force = physicsData.springconstant * ypositions[i] + velocities[i] * physicsData.damping;
            accelerations[i] = -force;
            ypositions[i] += velocities[i];
            velocities[i] += accelerations[i];
        }

        // Eight passes spread waves to neighbours; each pass computes all deltas from the same
        // heights, adds them to neighbour velocities, then applies them to neighbour heights.
        for (int j = 0; j < 8; j++)
        {
            for (int i = 0; i <= _topSegments; i++)
            {
                if (i > 0)
                {
                    leftDeltas[i] = physicsData.spread * (ypositions[i] - ypositions[i - 1]);
                    velocities[i - 1] += leftDeltas[i];
                }
                if (i < _topSegments)
                {
                    rightDeltas[i] = physicsData.spread * (ypositions[i] - ypositions[i + 1]);
                    velocities[i + 1] += rightDeltas[i];
                }
            }

            for (int i = 0; i <= _topSegments; i++)
            {
                if (i > 0)
                {
                    ypositions[i - 1] += leftDeltas[i];
                }
                if (i < _topSegments)
                {
                    ypositions[i + 1] += rightDeltas[i];
                }
            }
        }
        UpdateMesh();
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(topLeft.position, topRight.position);
        Gizmos.DrawLine(topLeft.position, bottomLeft.position);
        Gizmos.DrawLine(bottomRight.position, topRight.position);
        Gizmos.DrawLine(bottomRight.position, bottomLeft.position);
        Gizmos.color = Color.blue;
        // The blue line is the current surface from l to r, offset by position only.
        Gizmos.DrawLine(transform.position + r, transform.position + l);
    }

    public void Splash(Vector3 position, Vector3 velocity)
    {
        // The hit point's x becomes a fraction along l to r; points outside that span are ignored.
        Vector3 local = transform.InverseTransformPoint(position) - l;
        Vector3 max = r - l;
        float ratio = local.x / max.x;
        if (ratio >= 0 && ratio <= 1)
        {
            // Always pushes down whatever the velocity sign; e.g. a fraction of 0.26 with 10 top
            // segments hits column 3.
            float force = -Mathf.Abs(velocity.y * physicsData.hitForce);
            int index = Mathf.RoundToInt(ratio * _topSegments);
            velocities[index] += force;
        }
    }

    public Vector2 GetSurfacePosition(Vector3 position)
    {
        Vector3 local = transform.InverseTransformPoint(position) - l;
        Vector3 max = r - l;
        float ratio = local.x / max.x;
        if (ratio >= 0 && ratio <= 1)
        {
            int index = Mathf.RoundToInt(ratio * _topSegments);
            // The y is the left surface point's height plus the wave at the nearest column, made
            // world space, with the input x kept; outside the surface Vector2.zero is returned.
            Vector2 v = l;
            v.y += ypositions[index];
            v = transform.TransformPoint(v);
            v.x = position.x;
            return v;
        }
        return Vector2.zero;
    }

    public float GetSurfaceWaveHeight(Vector3 position)
    {
        float x = (transform.InverseTransformPoint(position) - l).x;
        float max = r.x - l.x;
        float ratio = x / max;
        if (ratio >= 0 && ratio <= 1)
        {
            int index = Mathf.RoundToInt(ratio * _topSegments);
            // Wave offset only, in local units, without the fill height.
            return ypositions[index];
        }

        return 0f;
    }

    public void Respawn()
    {
        FillValue = awakeFillValue;
    }
}
}//namespace Egg.World
