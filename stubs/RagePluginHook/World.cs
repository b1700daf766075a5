// Stand-in for RAGE Plugin Hook's World, Vector3, Model and the handle check.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Rage
{
    public interface IHandleable
    {
        uint Handle { get; }

        bool IsValid();
    }

    public static class Extensions
    {
        /// <summary>
        /// Null-safe: a handle that was never created does not exist.
        /// </summary>
        public static bool Exists(this IHandleable handleable)
        {
            return handleable != null && handleable.IsValid();
        }
    }

    public static class World
    {
        internal static readonly Random Random = new Random();
        private static uint nextHandle = 1;

        /// <summary>
        /// Every ped, vehicle and blip, in the order they were made, until it is deleted.
        /// </summary>
        public static List<IHandleable> Entities { get; } = new List<IHandleable>();

        public static Vector3 GetNextPositionOnStreet(Vector3 position)
        {
            return position;
        }

        internal static uint Add(IHandleable handleable)
        {
            Entities.Add(handleable);
            return nextHandle++;
        }
    }

    public struct Vector3
    {
        public static readonly Vector3 Zero = new Vector3(0f, 0f, 0f);
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float DistanceTo(Vector3 other)
        {
            float dx = X - other.X, dy = Y - other.Y, dz = Z - other.Z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// A point on the same level, in a random direction, between the two distances away.
        /// </summary>
        public Vector3 Around(float minDistance, float maxDistance)
        {
            double angle = World.Random.NextDouble() * 2 * Math.PI;
            double distance = minDistance + World.Random.NextDouble() * (maxDistance - minDistance);
            return new Vector3(X + (float)(distance * Math.Cos(angle)), Y + (float)(distance * Math.Sin(angle)), Z);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", X, Y, Z);
        }
    }

    public struct Model
    {
        public Model(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static implicit operator Model(string name)
        {
            return new Model(name);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
