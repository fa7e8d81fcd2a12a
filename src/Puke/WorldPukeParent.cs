/*
 * Keeps the ground puke decals of one world area on a grid, with at most one decal per cell, keyed
 * by the cell's position in this object's local space. AddPuke snaps a puke collision to a cell,
 * replaces any decal of another type there, picks graphics from the puke database using the
 * surface normal, the distance to the nearest collider vertex and the corner angle at that vertex,
 * and parents the new decal here. Messenger listeners clear all decals on request and answer
 * queries that count nearby decals by type.
 */
using System.Collections.Generic;
using System.Linq;
using Egg;
using Egg.Managers;
using Egg.Puke;
using UnityEngine;
using Utils;
using Messages = Egg.Messages;

namespace Puke
{
    public class WorldPukeParent : MonoBehaviour
    {
        public bool DisableWorldPuke;
        public bool CustomPukeRenderOrder;

        [StringList("SortingLayerList")]
        public string sortingLayer;

        public int orderInLayer;

        bool _hasInitialized;


        string[] SortingLayerList()
        {
            // Supplies the names of all sorting layers for the StringList attribute on
            // sortingLayer.
            return SortingLayer.layers.Select(x => x.name).ToArray();
        }


        Dictionary<Vector2, Data> loockup = new Dictionary<Vector2, Data>(1000, Vector2Comparer.Instance);
        /// <summary>
        /// Static, so collider paths stay cached across all instances until ResetColliderLookup
        /// clears them.
        /// </summary>
        static Dictionary<Collider2D, Vector2[]> colliderPathLookup = new Dictionary<Collider2D, Vector2[]>();

        public static void ResetColliderLookup()
        {
            colliderPathLookup.Clear();
        }


        public Vector2 GetLoockupPosition(Vector3 pos, float pukeGridSize)
        {
            // Example with grid 0.5: local point (1.2, -0.3) divides to (2.4, -0.6), rounds to (2,
            // -1) and scales back to (1, -0.5).
            pos = transform.InverseTransformPoint(pos);
            return new Vector2(
                Mathf.RoundToInt(pos.x / pukeGridSize),
                Mathf.RoundToInt(pos.y / pukeGridSize)) * pukeGridSize;
        }


        public void ClearAllPuke()
        {
            foreach (var data in loockup)
            {
                Destroy(data.Value.go);
            }
            loockup.Clear();
        }

        void Awake()
        {
            if (!gameObject.CompareTag("Untagged"))
            {
                D.Warn("World puke parent has other tag", gameObject);
            }
            // Any existing tag is overwritten after the warning.
            gameObject.tag = "World puke parent";
            InitListeners();
        }

        void OnGroundPukeTest(Messages.QGetGroundPuke msg)
        {
            foreach (var data in loockup)
            {
                var w = data.Value;
                // Compares world positions, so a decal exactly at the query distance is still
                // counted.
                if ((((Vector2)(w.go.transform.position)) - msg.position).sqrMagnitude > msg.squareDistance)
                    continue;

                msg.count[(int) w.wp.pukeType]++;
            }
        }

        public void InitListeners()
        {
            // The guard keeps the listeners from being added twice when InitListeners is called
            // again after Awake.
            if (_hasInitialized)
                return;

            _hasInitialized = true;
            SollaVik.Messenger.AddListener<Messages.CClearedWorldPuke>(msg => { ClearAllPuke(); });
            SollaVik.Messenger.AddListener<Messages.QGetGroundPuke>(OnGroundPukeTest);
            ClearAllPuke();
        }

        public void AddPuke(Messages.NPukeCollision msg)
        {
            if (DisableWorldPuke)
            {
                return;
            }

            var pos = GetLoockupPosition(msg.position, WorldPukeController.pukeGridSize);

            Data d;
            if (loockup.TryGetValue(pos, out d))
            {
                // The same type in the same cell is a duplicate and is dropped; a different type
                // replaces the old decal.
                if (d.wp.pukeType == msg.pukeType)
                {
                    return;
                }

                Destroy(d.go);
                loockup.Remove(pos);
            }
            float squareDistance = float.PositiveInfinity;
            float edgeAngle = 0;

            Vector2[] colliderPath = null;
            // Only polygon colliders are cached, using their first path in the collider's local
            // space; other colliders leave squareDistance infinite and edgeAngle zero.
            if (!colliderPathLookup.TryGetValue(msg.collider, out colliderPath))
            {
                PolygonCollider2D pc2D = msg.collider as PolygonCollider2D;
                if (pc2D != null)
                {
                    colliderPath = pc2D.GetPath(0);
                    colliderPathLookup.Add(msg.collider, colliderPath);
                }
            }

            if (colliderPath != null)
            {
                int len = colliderPath.Length;
                int closestPoint = -1;
                for (int i = 0; i < len; i++)
                {
                    // Vertices are moved into world space before they are measured against the hit
                    // position.
                    float pointSquareDistance = (((Vector2) (msg.collider.transform.TransformPoint(colliderPath[i])) - msg.position).sqrMagnitude);
                    if (pointSquareDistance >= squareDistance)
                        continue;
                    squareDistance = pointSquareDistance;
                    closestPoint = i;
                }

                // This is the angle between the edge arriving at the nearest vertex and the edge
                // leaving it; Mathf.Repeat wraps the neighbours, so vertex 0 of a four-point path
                // uses vertices 3 and 1.
                edgeAngle = Vector2.Angle(
                    colliderPath[closestPoint] - colliderPath[(int) Mathf.Repeat(closestPoint - 1, colliderPath.Length)],
                    colliderPath[(int) Mathf.Repeat(closestPoint + 1, colliderPath.Length)] - colliderPath[closestPoint]);
            }

            // A straight-up normal (0, 1) gives 90 degrees, and the minus 90 below turns that into
            // a rotation of just angleOffsett.
            float angle = Mathf.Atan2(msg.normal.y, msg.normal.x) * Mathf.Rad2Deg;

            PukeDatabase.PukeData p = GameManager.instance.pukeDatabase[msg.pukeType];
            WorldPukeData.WorldPukeGraphics graphic = p.worldPukeData.GetGraphics(angle, squareDistance, edgeAngle);

            // Without matching graphics nothing is placed, and any different-type decal in this
            // cell has already been removed.
            if (graphic == null)
                return;

            Quaternion rot = Quaternion.Euler(0, 0, angle + graphic.angleOffsett - 90f);

            WorldPuke pukeObj =
                Instantiate(graphic.graphics, msg.position, rot);

            pukeObj.transform.SetParent(transform);
            pukeObj.pukeType = msg.pukeType;
            pukeObj.velocity = msg.velocity;

            pukeObj.SetMaterial(p.groundMaterial);
            if (CustomPukeRenderOrder)
            {
                pukeObj.SetRenderOrder(sortingLayer, orderInLayer);
            }

            loockup[pos] = new Data()
            {
                wp = pukeObj,
                go = pukeObj.gameObject
            };
        }

        struct Data
        {
            public WorldPuke wp;
            public GameObject go;
        }
    }
}
