using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

namespace Egg.Ghost
{
    /// <summary>
    /// The recorded run of a ghost, as it is written to a .ggg file.
    /// </summary>
    public class SerializerData
    {
        /// <summary>
        /// Samples of a run in time order; GetPositionAt interpolates between the two samples around a time.
        /// </summary>
        [ProtoContract]
        public class Timeline
        {
            [ProtoMember(1)]
            public List<float> times;
            [ProtoMember(2)]
            public List<GhostData> samples;

            public Timeline() : this(0) { }

            public Timeline(int capacity)
            {
                times = new List<float>(capacity);
                samples = new List<GhostData>(capacity);
            }

            public void Add(float time, GhostData data)
            {
                times.Add(time);
                samples.Add(data);
            }

            /// <summary>
            /// Before the first sample the first is used, after the last the last; flip and state come from the earlier sample.
            /// </summary>
            public GhostData GetPositionAt(float time)
            {
                int next = times.BinarySearch(time);
                if (next >= 0)
                    return samples[next];

                next = ~next;
                if (next == 0)
                    return samples[0];
                if (next >= times.Count)
                    return samples[times.Count - 1];

                GhostData from = samples[next - 1];
                GhostData to = samples[next];
                float t = Mathf.InverseLerp(times[next - 1], times[next], time);
                return new GhostData
                {
                    position = Vector3.Lerp(from.position, to.position, t),
                    rotation = Mathf.LerpAngle(from.rotation, to.rotation, t),
                    flipped = from.flipped,
                    animationState = from.animationState
                };
            }
        }

        /// <summary>
        /// One sample: where the ghost is, its z rotation in degrees, whether it faces left and its animation state.
        /// </summary>
        [ProtoContract]
        public class GhostData
        {
            [ProtoMember(1)]
            public float x;
            [ProtoMember(2)]
            public float y;
            [ProtoMember(3)]
            public float z;
            [ProtoMember(4)]
            public float rotation;
            [ProtoMember(5)]
            public bool flipped;
            [ProtoMember(6)]
            public int animationState;

            public Vector3 position
            {
                get { return new Vector3(x, y, z); }
                set { x = value.x; y = value.y; z = value.z; }
            }
        }
    }
}
