/*
 * Holds an integer pair as Min and Max fields in a class rather than a struct, so assigning it
 * shares one object. Each operator returns a new instance and applies to both fields.
 */
using UnityEngine;

namespace Tools
{
    [System.Serializable]
    public sealed class Vector2Int
    {
        public int Min;
        public int Max;

        /// <summary>
        /// x becomes Min and y becomes Max, and their order is not checked.
        /// </summary>
        public Vector2Int(int x, int y)
        {
            Min = x;
            Max = y;
        }

        public static Vector2Int operator +(Vector2Int a, Vector2Int b)
        {
            return new Vector2Int(a.Min + b.Min, a.Max + b.Max);
        }

        public static Vector2Int operator +(Vector2Int a, Vector2 b)
        {
            // Float components are truncated toward zero: adding (2.7, -2.7) to (0, 0) gives (2,
            // -2).
            return new Vector2Int(a.Min + (int) b.x, a.Max + (int) b.y);
        }

        public static Vector2Int operator -(Vector2Int a, Vector2Int b)
        {
            return new Vector2Int(a.Min - b.Min, a.Max - b.Max);
        }

        public static Vector2Int operator -(Vector2Int a, Vector2 b)
        {
            return new Vector2Int(a.Min - (int) b.x, a.Max - (int) b.y);
        }

        public static Vector2Int operator *(Vector2Int a, int b)
        {
            return new Vector2Int(a.Min * b, a.Max * b);
        }

        public static Vector2Int operator *(Vector2Int a, float b)
        {
            // Each product is truncated after multiplying: a Min of 5 times 0.5 gives 2.
            return new Vector2Int((int) (a.Min * b), (int) (a.Max * b));
        }
    }
}
