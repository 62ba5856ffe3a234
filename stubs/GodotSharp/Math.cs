// Stand-in for the Godot engine (GodotSharp): the math and name types that the game's scripts use.
using System;

namespace Godot
{
    public struct Vector2 : IEquatable<Vector2>
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2 Zero => new(0, 0);
        public static Vector2 One => new(1, 1);
        public static Vector2 Right => new(1, 0);
        public static Vector2 Up => new(0, -1);

        public float Length() => MathF.Sqrt(X * X + Y * Y);
        public Vector2 Normalized() => Length() is var length && length == 0 ? this : this / length;
        public float Angle() => MathF.Atan2(Y, X);
        public float AngleToPoint(Vector2 to) => (to - this).Angle();
        public float DistanceTo(Vector2 to) => (to - this).Length();
        public static Vector2 FromAngle(float angle) => new(MathF.Cos(angle), MathF.Sin(angle));

        public Vector2 Rotated(float angle)
        {
            var (sin, cos) = MathF.SinCos(angle);
            return new Vector2(X * cos - Y * sin, X * sin + Y * cos);
        }

        public static Vector2 operator +(Vector2 left, Vector2 right) => new(left.X + right.X, left.Y + right.Y);
        public static Vector2 operator -(Vector2 left, Vector2 right) => new(left.X - right.X, left.Y - right.Y);
        public static Vector2 operator -(Vector2 vector) => new(-vector.X, -vector.Y);
        public static Vector2 operator *(Vector2 vector, float scale) => new(vector.X * scale, vector.Y * scale);
        public static Vector2 operator *(float scale, Vector2 vector) => vector * scale;
        public static Vector2 operator /(Vector2 vector, float divisor) => new(vector.X / divisor, vector.Y / divisor);
        public static bool operator ==(Vector2 left, Vector2 right) => left.Equals(right);
        public static bool operator !=(Vector2 left, Vector2 right) => !left.Equals(right);

        public bool Equals(Vector2 other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is Vector2 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => $"({X}, {Y})";
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public static class Mathf
    {
        public const float Pi = MathF.PI;

        public static int Sign(float value) => Math.Sign(value);

        public static float MoveToward(float from, float to, float delta) =>
            Math.Abs(to - from) <= delta ? to : from + Math.Sign(to - from) * delta;
    }

    /// <summary>
    /// A StringName here only wraps a string and compares and hashes by its text, where the
    /// engine's StringName is an interned engine name.
    /// </summary>
    public sealed class StringName : IEquatable<StringName>
    {
        private readonly string _name;

        public StringName(string name) => _name = name ?? "";

        public static implicit operator StringName(string name) => new(name);
        public static bool operator ==(StringName left, StringName right) => left?._name == right?._name;
        public static bool operator !=(StringName left, StringName right) => !(left == right);

        public bool Equals(StringName other) => this == other;
        public override bool Equals(object obj) => obj is StringName other && this == other;
        public override int GetHashCode() => _name.GetHashCode();
        public override string ToString() => _name;
    }

    public sealed class NodePath
    {
        private readonly string _path;

        public NodePath(string path) => _path = path ?? "";

        public static implicit operator NodePath(string path) => new(path);
        public override string ToString() => _path;
    }
}
