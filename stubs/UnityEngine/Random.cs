// Stand-in for Unity's API: UnityEngine.Random over a seeded System.Random (the same seed after each StandIn.Engine.Reset,
// so runs repeat); Range for ints excludes max, for floats includes it.
using System;
using StandIn;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>The generator's state: its seed and how many draws were made since.</summary>
        [Serializable]
        public struct State
        {
            [SerializeField] internal int seed;
            [SerializeField] internal long draws;
        }

        public const int DefaultSeed = 12345;
        private static System.Random rng;
        private static State current;

        static Random()
        {
            InitState(DefaultSeed);
            Engine.Resetting += () => InitState(DefaultSeed);
        }

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
            current = new State { seed = seed };
        }

        private static int Next(int bound) { current.draws++; return rng.Next(bound); }

        /// <summary>In [0, 1], both ends included.</summary>
        public static float value => Next(0x1000001) / (float)0x1000000;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            long span = Math.Abs((long)maxExclusive - minInclusive);
            long offset = span > int.MaxValue ? (long)(value * (span - 1)) : Next((int)span);
            return (int)(minInclusive < maxExclusive ? minInclusive + offset : minInclusive - offset);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI, r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
            }
        }

    }
}
