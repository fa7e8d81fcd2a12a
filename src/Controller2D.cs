/*
 * Moves a box-shaped body by casting rays from its bounds and trimming each displacement so it
 * stops short of walls, floors and ceilings, climbs and descends slopes up to 60 degrees, drops
 * through tagged one-way platforms and detects ledges. Move is the per-frame entry: it resets
 * collisions, bends a falling velocity down a slope, runs HorizontalCollisions and then
 * VerticalCollisions, and adds the result to the transform. MoveByPlatform takes a moving
 * platform's displacement, probes how far that platform overlaps the body through GetHitDirection
 * and GetHitData, clips that push against other geometry and raises OnSquish when the push is cut
 * short. All passes share the collisions struct, so values such as belowOld, slopeAngleOld and the
 * side colliders carry from one call to the next.
 */
using UnityEngine;
using System;

public class Controller2D : RaycastController
{

    /// <summary>
    /// Contact and slope state written by the collision passes; the Old fields hold values that
    /// Reset saves from the previous move.
    /// </summary>
    [System.Serializable]
    public struct CollisionInfo
    {
        public bool above, below;
        public bool left, right;
        /// <summary>
        /// Grounded flag of the previous move; VerticalCollisions counts a distant floor hit as
        /// ground only when this is set.
        /// </summary>
        public bool belowOld;

        public Collider2D leftCollider;
        public Collider2D rightCollider;
        /// <summary>
        /// Point of the last side hit that blocked horizontal movement; Reset zeroes it.
        /// </summary>
        public Vector3 sideHitPosition;

        public Collider2D belowCollider;
        public Collider2D aboveCollider;

        /// <summary>
        /// Set by Move when a velocity longer than 0.1 (sqrMagnitude above 0.01) is left at 0.1 or
        /// less after clipping.
        /// </summary>
        public bool stuck;
        public bool atLedge;

        public bool climbingSlope;
        public bool descendingSlope;
        /// <summary>
        /// Degrees between a surface normal and up, so 0 is flat ground.
        /// </summary>
        public float slopeAngle, slopeAngleOld;
        /// <summary>
        /// Ground comes from the optional 2-unit probe below the centre, roof from the upward hits,
        /// side from the last blocking horizontal hit.
        /// </summary>
        public float slopeAngleCurrentGround, slopeAngleCurrentRoof, slopeAngleCurrentSide;
        /// <summary>
        /// float.MaxValue when the ground probe finds nothing within 2 units.
        /// </summary>
        public float groundDistance;
        public Vector3 velocityOld;
        /// <summary>
        /// +1 or -1, taken from the sign of localScale.x in Move.
        /// </summary>
        public int faceDir;
        public bool fallingThroughPlatform;

        /// <summary>
        /// Must run before the casts of a move, because it copies below and slopeAngle into
        /// belowOld and slopeAngleOld, which the passes compare against. above, the colliders,
        /// atLedge, stuck and fallingThroughPlatform are kept; VerticalCollisions clears above
        /// itself.
        /// </summary>
        public void Reset()
        {
            belowOld = below;

            below = false;
            left = right = false;
            climbingSlope = false;
            descendingSlope = false;

            slopeAngleOld = slopeAngle;
            slopeAngle = 0;
            slopeAngleCurrentSide = 0;
            sideHitPosition.x = sideHitPosition.y = sideHitPosition.z = 0;
        }
    }

    /// <summary>
    /// Unit vector 60 degrees from straight down, built in Start; each probe flips its x sign so it
    /// points back under the body.
    /// </summary>
    private Vector2 ledgeDirection;
    private Vector2 ledgeDirectionInUse;

    public CollisionInfo collisions;
    [HideInInspector]
    public Vector2 playerInput;

    /// <summary>
    /// Colliders with this tag act as one-way platforms in VerticalCollisions.
    /// </summary>
    public string ignoreCollisionsBelowTag = "Ignore Collisions From Below";

    public enum Direction
    {
        None,
        Up,
        Down,
        Left,
        Right
    }

    [HideInInspector]
    public bool isCheckingForGround;
    /// <summary>
    /// Side whose collider is held; the passes pull velocity onto that collider and MoveByPlatform
    /// carries the body along with it.
    /// </summary>
    public Direction grabingDirection;
    [HideInInspector]
    public Vector3 movement;

    /// <summary>
    /// Slopes up to maxClimbAngle (60) are climbed and up to maxDescendAngle descended;
    /// maxDescendAngle is initialized after maxClimbAngle, so it is also 60. Surfaces whose normal
    /// is minClimbAngle (130) or more from up never block horizontal movement.
    /// </summary>
    [HideInInspector]
    private static float maxClimbAngle = 60f, maxDescendAngle = maxClimbAngle, minClimbAngle = 130f;

    /// <summary>
    /// Also moves the DescendSlope probe forward by the same amount.
    /// </summary>
    [Range(0.01f, 1)]
    [Tooltip("The amount in world space the ledge detection raycast should be in front of the controller")]
    public float ledgeDetectionX = 0.01f;

    /// <summary>
    /// Starts as a no-op delegate, so Invoke has a target when nothing has subscribed.
    /// </summary>
    public System.Action OnSquish = () => { };

    /// <summary>
    /// After the base setup, sets facing to 1 and builds ledgeDirection as (sin 60°, -cos 60°),
    /// about (0.866, -0.5).
    /// </summary>
    public override void Start()
    {
        base.Start();
        collisions.sideHitPosition = Vector3.zero;
        collisions.faceDir = 1;

        ledgeDirection = new Vector2(Mathf.Sin(maxDescendAngle * Mathf.Deg2Rad), -Mathf.Cos(maxDescendAngle * Mathf.Deg2Rad));
    }

    /// <summary>
    /// Returns the collider the last pass recorded on the grabbed side; passes null a collider
    /// whose flag is not set, so lost contact yields null.
    /// </summary>
    public Collider2D GetGrabCollider()
    {
        switch (grabingDirection)
        {
            case Direction.None:
                return null;
            case Direction.Up:
                return collisions.aboveCollider;
            case Direction.Down:
                return collisions.belowCollider;
            case Direction.Left:
                return collisions.leftCollider;
            case Direction.Right:
                return collisions.rightCollider;
            default:
                return null;
        }
    }

    /// <summary>
    /// Takes a platform's displacement for this step. The body inherits the full displacement when
    /// standing on or grabbing the platform, and its x part when input points the same way. For
    /// each axis the platform moves along, the face it moves into is probed, and any overlap
    /// becomes a push out. The push is clipped against other colliders, ignoring the platform, and
    /// applied. collisions is not reset here, so flags from the last Move remain.
    /// </summary>
    public void MoveByPlatform(Vector3 velocity, Collider2D platformCollider, bool enableSquish = true)
    {
        if (!enabled)
        {
            return;
        }

        // Threshold below which an axis counts as not moving, so tiny displacements skip their
        // probe.
        float someSmallValue = 0.001f;

        // Debug start
        Debug.DrawRay(transform.position, velocity, Color.green, 0.016f);
        Vector3 n = new Vector3(-velocity.y, velocity.x);
        Debug.DrawLine(transform.position - n * .1f, transform.position + n * .1f, Color.green, 0.016f);
        // End Debug

        bool hittingGrabbingCollider = false;
        // Down needs no case, because standing on the platform is checked below through
        // belowCollider.
        switch (grabingDirection)
        {
            case Direction.None:
                break;
            case Direction.Up:
                hittingGrabbingCollider = collisions.aboveCollider == platformCollider;
                break;
            case Direction.Down:
                break;
            case Direction.Left:
                hittingGrabbingCollider = collisions.leftCollider == platformCollider;
                break;
            case Direction.Right:
                hittingGrabbingCollider = collisions.rightCollider == platformCollider;
                break;
        }

        // The probes cast from raycastOrigins, which must match the current position first.
        UpdateRaycastOrigins();

        // Debug start
        Bounds b = collider.bounds;
        Vector2
            bl = new Vector2(b.min.x, b.min.y),
            br = new Vector2(b.max.x, b.min.y),
            tl = new Vector2(b.min.x, b.max.y),
            tr = new Vector2(b.max.x, b.max.y);
        Color grey = Color.gray, yellow = Color.yellow;
        Debug.DrawLine(bl, br, grey);
        Debug.DrawLine(bl, tl, grey);
        Debug.DrawLine(tr, br, grey);
        Debug.DrawLine(tr, tl, grey);
        Debug.DrawLine(transform.position, bl, yellow);
        Debug.DrawLine(transform.position, br, yellow);
        Debug.DrawLine(transform.position, tl, yellow);
        Debug.DrawLine(transform.position, tr, yellow);
        // End Debug

        Vector3 platformMovement = Vector3.zero;

        if (hittingGrabbingCollider || platformCollider == collisions.belowCollider)
        {
            platformMovement = velocity;
        }

        // Input along the platform's x direction (product above zero) takes the platform's x speed
        // even without contact; input.x 1 and velocity.x 0.05 give 0.05.
        if (playerInput.x * velocity.x > 0)
        {
            platformMovement.x = velocity.x;
        }

        // The push each axis needed before clipping, compared after clipping to detect a squish.
        Vector2 SquishData = Vector2.zero;
        HitData hit;
        //Going down mean going with the direction of the previously grabbed collider
        if (velocity.y < -someSmallValue)
        {
            // A platform moving down meets the top face, so probe Up over the move distance with
            // rays shifted by the platform's x motion. minHit.distance is negative when the
            // platform already overlaps: move 0.2, overlap 0.05, raw hit 0.15 minus 0.2 gives
            // -0.05, so Min(…, 0) pushes down 0.05. A hit that leaves a gap gives 0, which
            // overrides any inherited y.
            GetHitDirection(Direction.Up, -velocity.y, out hit, velocity, platformCollider);

            if (hit.hit)
            {
                platformMovement.y = Mathf.Min(hit.minHit.distance, 0);
                SquishData.y = platformMovement.y;
            }
        }

        if (velocity.y > someSmallValue)
        {
            // Mirror case for a rising platform: the bottom face is probed and the overlap is
            // negated into an upward push.
            GetHitDirection(Direction.Down, velocity.y, out hit, velocity, platformCollider);

            if (hit.hit)
            {
                platformMovement.y = -Mathf.Min(hit.minHit.distance, 0);
                SquishData.y = platformMovement.y;
            }
        }

        // The same two cases on x: a platform moving left meets the right face, and one moving
        // right meets the left face.
        if (velocity.x < -someSmallValue)
        {
            GetHitDirection(Direction.Right, -velocity.x, out hit, velocity, platformCollider);

            if (hit.hit)
            {
                platformMovement.x = Mathf.Min(hit.minHit.distance, 0);
                SquishData.x = platformMovement.x;
            }
        }

        if (velocity.x > someSmallValue)
        {
            GetHitDirection(Direction.Left, velocity.x, out hit, velocity, platformCollider);

            if (hit.hit)
            {
                platformMovement.x = -Mathf.Min(hit.minHit.distance, 0);
                SquishData.x = platformMovement.x;
            }
        }


        // No inherited motion and no overlap, so the body stays put.
        if (platformMovement == Vector3.zero)
        {
            return;
        }

        // Debug start
        Debug.DrawRay(transform.position, platformMovement, Color.magenta, 0.016f);
        n = new Vector3(-platformMovement.y, platformMovement.x);
        Debug.DrawLine(transform.position - n * .1f, transform.position + n * .1f, Color.magenta, 0.016f);
        // End Debug

        if (Math.Abs(platformMovement.x) > someSmallValue)
        {
            // Clips the push against everything except the platform; the y push shifts the side
            // rays to where the body will end up.
            HorizontalCollisions(ref platformMovement, platformCollider, platformMovement.y);
        }
        if (Math.Abs(platformMovement.y) > someSmallValue)
        {
            // Vertical clipping with the x push as ray offset, and no forced upward pass.
            VerticalCollisions(ref platformMovement, false, platformCollider, platformMovement.x);
        }
        

        if (enableSquish)
        {
            // A squish is a push shortened by clipping: a needed x of -0.05 where only -0.02 fits
            // gives a ratio of 0.4, below 1, and a reversed push gives a negative ratio that also
            // counts. Pushes under the threshold are skipped, which also avoids dividing by zero.
            if ((Math.Abs(SquishData.x) > someSmallValue && (platformMovement.x / SquishData.x) < 1) || // platformMovement and squish movement have same direction
                (Math.Abs(SquishData.y) > someSmallValue && (platformMovement.y / SquishData.y) < 1) )
            {
                Debug.LogFormat("squish: vel = {4}\n minx = {0}, x = {1};\n miny = {2} y = {3}", SquishData.x, (platformMovement.x / SquishData.x), SquishData.y, (platformMovement.y / SquishData.y), velocity);
                OnSquish.Invoke();
            }
        }


        // Debug start
        Debug.DrawRay(transform.position, platformMovement, Color.white, 0.016f);
        n = new Vector3(-platformMovement.y, platformMovement.x);
        Debug.DrawLine(transform.position - n * .1f, transform.position + n * .1f, Color.white, 0.016f);
        // End Debug

        movement = platformMovement;
        transform.position += platformMovement;

        // Debug start
        b = collider.bounds;
        bl = new Vector2(b.min.x, b.min.y);
        br = new Vector2(b.max.x, b.min.y);
        tl = new Vector2(b.min.x, b.max.y);
        tr = new Vector2(b.max.x, b.max.y);
        Color lightBlue = new Color(.5f, .5f, 1);
        Debug.DrawLine(bl, br, lightBlue);
        Debug.DrawLine(bl, tl, lightBlue);
        Debug.DrawLine(tr, br, lightBlue);
        Debug.DrawLine(tr, tl, lightBlue);
        // End Debug
    }

    /// <summary>
    /// velocity is the displacement for this call and is added straight to the position after
    /// clipping. Order matters: UpdateRaycastOrigins and Reset come first because the passes read
    /// origins and Old fields. DescendSlope runs before HorizontalCollisions so that a climb can
    /// restore velocityOld. VerticalCollisions runs last with both directions forced, so ceilings
    /// are checked every frame.
    /// </summary>
    public void Move(Vector3 velocity, Vector2 input)
    {
        if (!enabled)
        {
            return;
        }
        UpdateRaycastOrigins();
        collisions.Reset();
        collisions.velocityOld = velocity;
        playerInput = input;

        // Debug start
        Bounds b = collider.bounds;
        Vector2
            bl = new Vector2(b.min.x, b.min.y),
            br = new Vector2(b.max.x, b.min.y),
            tl = new Vector2(b.min.x, b.max.y),
            tr = new Vector2(b.max.x, b.max.y);
        Color green = Color.green, yellow = Color.yellow;
        Debug.DrawLine(bl, br, green);
        Debug.DrawLine(bl, tl, green);
        Debug.DrawLine(tr, br, green);
        Debug.DrawLine(tr, tl, green);
        Debug.DrawLine(transform.position, bl, yellow);
        Debug.DrawLine(transform.position, br, yellow);
        Debug.DrawLine(transform.position, tl, yellow);
        Debug.DrawLine(transform.position, tr, yellow);
        // End Debug

        // Debug start
        Debug.DrawRay(transform.position, velocity, Color.magenta, 0.016f);
        Vector3 n = new Vector3(-velocity.y, velocity.x);
        Debug.DrawLine(transform.position - n * .1f, transform.position + n * .1f, Color.magenta, 0.016f);
        // End Debug

        int faceDir = -Math.Sign(transform.localScale.x);

        // Turning round clears the ledge result, which was measured on the other side.
        if (collisions.faceDir != faceDir)
        {
            collisions.atLedge = false;
        }

        collisions.faceDir = faceDir;

        // Only a falling body is bent down a slope.
        if (velocity.y < 0)
        {
            DescendSlope(ref velocity);
        }

        HorizontalCollisions(ref velocity);
        VerticalCollisions(ref velocity, true);

        collisions.stuck = (collisions.velocityOld.sqrMagnitude > 0.01f) && velocity.sqrMagnitude <= 0.01f;

        // Debug start
        Debug.DrawRay(transform.position, velocity, Color.white, 0.016f);
        n = new Vector3(-velocity.y, velocity.x);
        Debug.DrawLine(transform.position - n * .1f, transform.position + n * .1f, Color.white, 0.016f);
        // End Debug

        movement = velocity;
        transform.position += velocity;
    }

    /// <summary>
    /// Public probes use no offset; this overload uses collisionMask. Direction names the face of
    /// the body that is probed.
    /// </summary>
    public void GetHitDirection(Direction dir, float distance, out HitData data, Collider2D filter = null)
    {
        GetHitDirection(dir, distance, out data, collisionMask, filter);
    }

    public void GetHitDirection(Direction dir, float distance, out HitData data, LayerMask mask, Collider2D filter = null)
    {
        GetHitDirection(dir, distance, out data, Vector2.zero, mask, filter);
    }

    private void GetHitDirection(Direction dir, float distance, out HitData data, Vector2 offsett, Collider2D filter = null)
    {
        GetHitDirection(dir, distance, out data, offsett, collisionMask, filter);
    }

    /// <summary>
    /// Each face starts at its left or bottom corner and steps rays along itself; the offset slides
    /// the row along the face only, x for Up and Down and y for Left and Right. Direction.None
    /// leaves data null.
    /// </summary>
    private void GetHitDirection(Direction dir, float distance, out HitData data, Vector2 offsett, LayerMask mask, Collider2D filter = null)
    {
        data = null;

        switch (dir)
        {
            case Direction.Up:
                GetHitData(distance, Vector2.up,
                                     raycastOrigins.topLeft + Vector2.right * offsett.x,
                                     verticalRayCount, Vector2.right * verticalRaySpacing, out data, mask, filter);
                break;
            case Direction.Down:
                GetHitData(distance, Vector2.down,
                                     raycastOrigins.bottomLeft + Vector2.right * offsett.x,
                                     verticalRayCount, Vector2.right * verticalRaySpacing, out data, mask, filter);
                break;
            case Direction.Left:
                GetHitData(distance, Vector2.left,
                                     raycastOrigins.bottomLeft + Vector2.up * offsett.y,
                                     horizontalRayCount, Vector2.up * horizontalRaySpacing, out data, mask, filter);
                break;
            case Direction.Right:
                GetHitData(distance, Vector2.right,
                                     raycastOrigins.bottomRight + Vector2.up * offsett.y,
                                     horizontalRayCount, Vector2.up * horizontalRaySpacing, out data, mask, filter);
                break;
        }
    }

    /// <summary>
    /// Casts count rays from orig, stepping by raySpace. Each ray starts dist behind the face and
    /// runs dist plus skinWidth, and hit distances are then reduced by dist, so results are
    /// measured from the face: negative means the collider is inside the body. Only hits that do
    /// not start inside a collider (distance 0) and that match filter, if one is given, are stored;
    /// other slots stay default.
    /// </summary>
    private void GetHitData(float dist, Vector2 dir, Vector2 orig, int count, Vector2 raySpace, out HitData data, LayerMask mask, Collider2D filter = null)
    {
        // Normalizing keeps dist in world units for any direction passed.
        if (dir.sqrMagnitude != 1)
        {
            dir = dir.normalized;
        }

        data = new HitData();

        orig -= dir * dist;
        dist += skinWidth;
        data.hits = new RaycastHit2D[count];

        for (int i = 0; i < count; i++)
        {
            RaycastHit2D hit = Physics2D.Raycast(orig, dir, dist, mask);
            Debug.DrawRay(orig, dir * dist, Color.red);

            if (hit.collider != null && hit.distance != 0)
            {
                if (filter == null || hit.collider == filter)
                {
                    data.hit = true;

                    // Debug
                    Debug.DrawRay(orig, dir * hit.distance, Color.blue);
                    
                    hit.distance -= dist;
                    // Missed slots hold default hits with distance 0, so minHit starts at 0 and
                    // minIndex moves only to a ray whose shifted distance is below the current
                    // minHit.
                    if (hit.distance < data.minHit.distance )
                    {
                        data.minIndex = i;
                    }
                    data.hits[i] = hit;
                }
            }

            orig += raySpace;
        }
    }

    /// <summary>
    /// Trims velocity.x so the side rays stop skinWidth short of walls, and hands slopes met by the
    /// lowest ray to ClimbSlope. ignoreCollider and offsettY serve MoveByPlatform; drawRays only
    /// toggles debug lines.
    /// </summary>
    private void HorizontalCollisions(ref Vector3 velocity, Collider2D ignoreCollider = null, float offsettY = 0, bool drawRays = true)
    {
        // With no x motion, the rays still probe the facing side.
        float directionX = Math.Sign(velocity.x);
        if (directionX == 0)
        {
            directionX = collisions.faceDir;
        }


        // At least two skin widths, so walls just past the skin are found at zero speed; with a
        // skin of 0.015 and vx 0 the length is 0.03.
        float rayLength = Mathf.Max(Mathf.Abs(velocity.x) + skinWidth, 2 * skinWidth);

        // Only a collider grabbed on the side being moved toward gets the pull below.
        Collider2D grabbedCollider = directionX == -1 ? (grabingDirection == Direction.Left ? collisions.leftCollider : null) :
                                            (grabingDirection == Direction.Right ? collisions.rightCollider : null);

        for (int i = 0; i < horizontalRayCount; i++)
        {
            // Rays run bottom to top, so i == 0 is the lowest ray, the only one allowed to start a
            // climb.
            Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
            rayOrigin += Vector2.up * (horizontalRaySpacing * i + offsettY);

            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);
            Vector2 dirOffsett = Vector2.right * directionX * skinWidth;

            if (drawRays)
            {
                Debug.DrawRay(rayOrigin, Vector2.right * directionX * rayLength, Color.red);
                Debug.DrawRay(rayOrigin, dirOffsett, Color.green);
            }

            if (hit)
            {
                if (drawRays)
                {
                    Debug.DrawRay(rayOrigin + dirOffsett, Vector2.right * directionX * hit.distance - dirOffsett, Color.blue);
                }

                if (hit.collider == ignoreCollider)
                {
                    continue;
                }

                // A ray starting inside a collider pushes the body back out by one skin and ends
                // the pass.
                if (hit.distance == 0)
                {
                    velocity.x = -skinWidth * directionX;
                    break;
                }

                // Moving toward the grabbed wall by less than the gap snaps onto it: a gap of 0.1
                // with 0.02 of movement gives 0.1.
                if (hit.collider == grabbedCollider && velocity.x * directionX < hit.distance - skinWidth)
                {
                    velocity.x = (hit.distance - skinWidth) * directionX;
                }

                float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);

                if (i == 0 && slopeAngle <= maxClimbAngle)
                {
                    // A climb replaces the downhill bending from DescendSlope with the unmodified
                    // velocity.
                    if (collisions.descendingSlope)
                    {
                        collisions.descendingSlope = false;
                        velocity = collisions.velocityOld;
                    }
                    float distanceToSlopeStart = 0;
                    // On a new slope, only the distance left after reaching its foot is turned
                    // into climb: vx 0.1 with a 0.03 gap climbs with 0.07 and adds the 0.03 back
                    // afterwards.
                    if (slopeAngle != collisions.slopeAngleOld)
                    {
                        distanceToSlopeStart = hit.distance - skinWidth;
                        velocity.x -= distanceToSlopeStart * directionX;
                    }
                    ClimbSlope(ref velocity, slopeAngle);
                    velocity.x += distanceToSlopeStart * directionX;
                }

                if (slopeAngle < minClimbAngle)
                {
                    // Blocks unless the body is climbing a slope it may climb; while climbing,
                    // only a steeper surface stops it.
                    if (!collisions.climbingSlope || slopeAngle > maxClimbAngle)
                    {
                        float nextMax = (hit.distance - skinWidth) * directionX;
                        if (velocity.x * directionX >= hit.distance - skinWidth)
                        {
                            velocity.x = nextMax;
                        }
                        // Later rays then count only closer hits.
                        rayLength = hit.distance;

                        if (collisions.climbingSlope)
                        {
                            // Keeps the body on the slope by recomputing y from the shortened x:
                            // 30 degrees and x 0.05 give about 0.029.
                            velocity.y = Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(velocity.x);
                        }

                        collisions.slopeAngleCurrentSide = slopeAngle;
                        // The side counts as touched for any blocking hit within ray length, even
                        // when the velocity did not reach it.
                        if (directionX > 0)
                        {
                            collisions.right = true;
                            collisions.rightCollider = hit.collider;
                        }
                        else
                        {
                            collisions.left = true;
                            collisions.leftCollider = hit.collider;
                        }

                        collisions.sideHitPosition = hit.point;

                    }
                }
            }

        }

        // Colliders survive only while their flag is set.
        if (!collisions.left)
        {
            collisions.leftCollider = null;
        }
        if (!collisions.right)
        {
            collisions.rightCollider = null;
        }
    }

    /// <summary>
    /// Runs a downward pass and then an upward one; the upward pass is skipped while moving down
    /// unless forceBothDirections is set. Trims velocity.y to stop skinWidth short of floors and
    /// ceilings, handles one-way platforms, corrects x when a climb meets a ceiling or a new slope,
    /// then updates the ledge and ground probes.
    /// </summary>
    private void VerticalCollisions(ref Vector3 velocity, bool forceBothDirections = false, Collider2D ignoreCollider = null, float offsettX = 0, bool drawRays = true)
    {
        // Mathf.Sign returns 1 for 0, so no vertical motion counts as upward here.
        float directionY = Mathf.Sign(velocity.y);
        float rayLength = Mathf.Max(Mathf.Abs(velocity.y) + skinWidth, 2 * skinWidth);

        // above is rebuilt on every call; below is cleared by Reset instead.
        collisions.above = false;

        float directionX = Math.Sign(velocity.x);
        if (directionX == 0)
        {
            directionX = collisions.faceDir;
        }

        for (int i = 0; i < 2; i++)
        {

            float y = i == 0 ? -1 : 1;

            if(i == 1 && directionY == -1 && !forceBothDirections)
            {
                break;
            }

            Collider2D grabbedCollider = y == -1 ? (grabingDirection == Direction.Down ? collisions.belowCollider : null) :
                                                (grabingDirection == Direction.Up ? collisions.aboveCollider : null);

            for (int j = 0; j < verticalRayCount; j++)
            {
                // Rays start at the bottom or top corner on the facing side and step across toward
                // the other side, shifted by offsettX.
                Vector2 rayOrigin = y == -1 ? (collisions.faceDir == -1 ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight) :
                                            (collisions.faceDir == -1 ? raycastOrigins.topLeft : raycastOrigins.topRight) ;

                rayOrigin += Vector2.right * (verticalRaySpacing * j * -collisions.faceDir + offsettX);

                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * y,
                                          rayLength, collisionMask);
                Vector2 dirOffsett = Vector2.up * y * skinWidth;
                if (drawRays) // Debug
                {
                    Debug.DrawRay(rayOrigin, Vector2.up * y * rayLength, Color.red);
                    Debug.DrawRay(rayOrigin, dirOffsett, Color.green);
                }
                if (hit)
                {
                    if (drawRays)
                    {
                        Debug.DrawRay(rayOrigin + dirOffsett, Vector2.up * y * hit.distance - dirOffsett, Color.blue);
                    }

                    if (hit.collider == ignoreCollider)
                    {
                        continue;
                    }

                    // Tagged platforms are passed while rising or not moving vertically, when the
                    // ray starts inside, while falling through, and when input.y is -1, which
                    // starts a half-second fall-through.
                    if (hit.collider.CompareTag(ignoreCollisionsBelowTag))
                    {
                        if (directionY == 1 || hit.distance == 0)
                        {
                            continue;
                        }
                        if (collisions.fallingThroughPlatform)
                        {
                            continue;
                        }
                        if (playerInput.y == -1)
                        {
                            collisions.fallingThroughPlatform = true;
                            // Invoke finds the method by its name string, so renaming
                            // ResetFallingThroughPlatform leaves the flag set.
                            Invoke("ResetFallingThroughPlatform", .5f);
                            continue;
                        }
                    }

                    // The same pull onto a grabbed floor or ceiling as in HorizontalCollisions.
                    if (hit.collider == grabbedCollider && velocity.y * y < hit.distance - skinWidth)
                    {
                        velocity.y = (hit.distance - skinWidth) * y;
                    }

                    // When the body was not grounded last move, a floor farther away than this
                    // move reaches is ignored and does not set below; when grounded, any floor
                    // within ray length keeps below set.
                    if (!collisions.belowOld && y == -1 && Mathf.Abs(velocity.y) < hit.distance - skinWidth)
                    {
                        continue;
                    }

                    // Only the pass that matches the motion clips velocity; the other pass only
                    // records contact.
                    if (y == directionY && Mathf.Abs(velocity.y) >= hit.distance - skinWidth)
                    {
                        velocity.y = (hit.distance - skinWidth) * y;
                        rayLength = hit.distance;

                        if (collisions.climbingSlope)
                        {
                            // Hitting a ceiling while climbing shortens x to match the cut y along
                            // the slope.
                            velocity.x = velocity.y / Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * directionX;
                        }
                    }

                    if (y == -1)
                    {
                        collisions.below = true;
                        collisions.belowCollider = hit.collider;

                    }

                    if (y == 1)
                    {
                        collisions.above = true;
                        collisions.aboveCollider = hit.collider;
                        // A flat ceiling with normal (0, -1) gives -90 + 90 = 0.
                        collisions.slopeAngleCurrentRoof = Mathf.Atan2(hit.normal.y, hit.normal.x) * Mathf.Rad2Deg + 90;
                    }
                }
            }
        }

        if (!collisions.above)
        {
            collisions.aboveCollider = null;
        }

        if (!collisions.below)
        {
            collisions.belowCollider = null;
        }

        // While climbing, a ray from the bottom front corner, raised by velocity.y, checks for a
        // different slope within this move's x; if one is found, x stops at it and its angle is
        // kept.
        if (collisions.climbingSlope)
        {
            rayLength = Mathf.Abs(velocity.x) + skinWidth;
            Vector2 rayOrigin = (directionX == -1 ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight) + Vector2.up * velocity.y;
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);

            if (hit)
            {
                float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                if (slopeAngle != collisions.slopeAngle)
                {
                    velocity.x = (hit.distance - skinWidth) * directionX;
                    collisions.slopeAngle = slopeAngle;
                }
            }
        }

        //Ledge detection, see if I am AT a ledge rather then IN a ledge
        if (collisions.below)
        {
            // The probe starts ledgeDetectionX past the front bottom corner, moved by this move's
            // x, and points back under the body 60 degrees from down; i picks the front corner's
            // ray index.
            float faceDirection = collisions.faceDir;
            ledgeDirection.x = Mathf.Abs(ledgeDirection.x) * -faceDirection;
            int i = (faceDirection == -1 ? 0 : verticalRayCount - 1);
            Vector2 rayOrigin = raycastOrigins.bottomLeft;
            rayOrigin += Vector2.right * (verticalRaySpacing * i + velocity.x + faceDirection * ledgeDetectionX);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, ledgeDirection, Mathf.Infinity, collisionMask);
            Debug.DrawRay(rayOrigin, ledgeDirection * 20, Color.cyan);

            if (hit)
            {
                //If the normal vector isn't close to the surface of the ledge, you're at the edge of the slope
                float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);

                // A probe that starts inside a collider never signals a ledge; atLedge keeps its
                // value when nothing is hit or the body is not grounded.
                collisions.atLedge = hit.distance != 0 && slopeAngle > maxDescendAngle;
            }
        }

        // Optional probe 2 units straight down from the bottom centre.
        if (isCheckingForGround)
        {
            Vector2 rayOrigin = raycastOrigins.bottomLeft;
            rayOrigin.x += (raycastOrigins.bottomRight.x - raycastOrigins.bottomLeft.x) * .5f;

            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.down, 2f, collisionMask);
            Debug.DrawRay(rayOrigin, Vector2.down * 2, Color.cyan);

            if (hit)
            {
                float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                collisions.slopeAngleCurrentGround = slopeAngle;
                collisions.groundDistance = hit.distance;
            }
            else
            {
                collisions.slopeAngleCurrentGround = 0;
                collisions.groundDistance = float.MaxValue;
            }
        }
    }

    /// <summary>
    /// Turns the horizontal distance d into movement along the slope, with y = sin(angle)·d and x =
    /// cos(angle)·d: 30 degrees and vx 0.1 give y 0.05 and x about 0.087. A body already rising
    /// faster is left unchanged.
    /// </summary>
    private void ClimbSlope(ref Vector3 velocity, float slopeAngle)
    {
        float distance = Mathf.Abs(velocity.x);
        float climbYVelocity = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * distance;

        //If we're not jumping
        if (velocity.y <= climbYVelocity)
        {
            velocity.y = climbYVelocity;

            float directionX = Math.Sign(velocity.x);
            if (directionX == 0)
            {
                directionX = collisions.faceDir;
            }
            velocity.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * distance * directionX;
            collisions.below = true;
            collisions.climbingSlope = true;
            collisions.slopeAngle = slopeAngle;
        }
    }

    /// <summary>
    /// Probes 2 units from just past the bottom corner on the moving side, diagonally back under
    /// the body. Any non-flat slope up to 60 degrees bends the horizontal distance d: x = cos·d and
    /// y drops by sin·d, so 30 degrees and vx 0.1 give x about 0.087 and y lowered 0.05. below is
    /// set only when the slope lies within one skin of the probe start.
    /// </summary>
    private void DescendSlope(ref Vector3 velocity)
    {
        float directionX = Math.Sign(velocity.x);
        if (directionX == 0)
        {
            directionX = collisions.faceDir;
        }
        Vector2 dir = ledgeDirection;
        dir.x = Mathf.Abs(dir.x) * -directionX;
        int i = (directionX == 1) ? verticalRayCount - 1 : 0;
        Vector2 rayOrigin = raycastOrigins.bottomLeft;
        rayOrigin += Vector2.right * (verticalRaySpacing * i + directionX * ledgeDetectionX);
        RaycastHit2D hit = Physics2D.Raycast(rayOrigin, dir, 2, collisionMask);
        float dirOffsett = skinWidth;

        Debug.DrawRay(rayOrigin, dir * 2, Color.red);
        Debug.DrawRay(rayOrigin, dir * dirOffsett, Color.green);
        Vector2 n = new Vector2(-dir.y, dir.x);
        Debug.DrawLine(rayOrigin + dir * dirOffsett - n * .1f, rayOrigin + dir * dirOffsett + n * .1f, Color.green);

        if (hit)
        {
            Debug.DrawRay(rayOrigin + dir * dirOffsett, dir * (hit.distance - dirOffsett), Color.blue);
            float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);

            if (slopeAngle != 0 && slopeAngle <= maxDescendAngle)
            {
                float distance = Mathf.Abs(velocity.x);
                float descendYVelocity = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * distance;
                velocity.x = (Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * distance * directionX);
                velocity.y -= descendYVelocity;

                collisions.slopeAngle = slopeAngle;
                collisions.descendingSlope = true;

                if (hit.distance <= dirOffsett)
                {
                    collisions.below = true;
                }
            }
        }
    }

    /// <summary>
    /// Called by name through Invoke half a second after a fall-through starts.
    /// </summary>
    private void ResetFallingThroughPlatform()
    {
        collisions.fallingThroughPlatform = false;
    }

    /// <summary>
    /// Result of GetHitData: hit tells whether any ray counted, hits holds one slot per ray, and
    /// minIndex marks the chosen one.
    /// </summary>
    public class HitData
    {
        public bool hit;
        public RaycastHit2D[] hits;
        public int minIndex;

        public HitData()
        {
        }

        /// <summary>
        /// Read only after GetHitData has filled hits; with hits unset this access fails.
        /// </summary>
        public RaycastHit2D minHit
        {
            get { return hits[minIndex]; }
        }
    }
}
