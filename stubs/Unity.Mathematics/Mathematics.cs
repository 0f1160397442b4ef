// Stand-in for Unity.Mathematics: the vector types that src/ uses, with their components.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float2 : IEquatable<float2>
    {
        public float x, y;

        public float2(float x, float y) { this.x = x; this.y = y; }

        public bool Equals(float2 other) => x == other.x && y == other.y;
        public override bool Equals(object o) => o is float2 f && Equals(f);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);
        public override string ToString() => $"float2({x}f, {y}f)";
    }
}
