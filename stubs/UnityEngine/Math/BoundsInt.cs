// Stand-in for UnityEngine's BoundsInt (UnityEngine.CoreModule): only what src/ and the other stand-ins use.
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UnityEngine
{
    // Serialized as Unity saves it: the fields only.
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct BoundsInt : IEquatable<BoundsInt>
    {
        private Vector3Int m_Position;
        private Vector3Int m_Size;

        public BoundsInt(Vector3Int position, Vector3Int size)
        {
            m_Position = position;
            m_Size = size;
        }

        public Vector3Int position
        {
            get => m_Position;
            set => m_Position = value;
        }

        public Vector3Int size
        {
            get => m_Size;
            set => m_Size = value;
        }

        /// <summary>
        /// With a negative size this stub gives position as min and position plus size as max,
        /// unlike Unity, which takes the smaller and the larger of the two on each axis.
        /// </summary>
        public Vector3Int min => m_Position;
        public Vector3Int max => m_Position + m_Size;

        // Every cell from min (inclusive) to max (exclusive), x fastest, then y, then z.
        public IEnumerable<Vector3Int> allPositionsWithin
        {
            get
            {
                for (int z = m_Position.z; z < m_Position.z + m_Size.z; z++)
                {
                    for (int y = m_Position.y; y < m_Position.y + m_Size.y; y++)
                    {
                        for (int x = m_Position.x; x < m_Position.x + m_Size.x; x++)
                        {
                            yield return new Vector3Int(x, y, z);
                        }
                    }
                }
            }
        }

        public bool Equals(BoundsInt other) => m_Position == other.m_Position && m_Size == other.m_Size;
        public override bool Equals(object other) => other is BoundsInt b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(m_Position, m_Size);
        public override string ToString() => $"Position: {m_Position}, Size: {m_Size}";
    }
}
