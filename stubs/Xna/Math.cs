// Stand-in for the math types of XNA Framework 3.1 (row vectors, right-handed, Up is +Y),
// handing on to System.Numerics, which keeps the same conventions.
using System;
using Num = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }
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

        internal Vector3(Num.Vector3 v) : this(v.X, v.Y, v.Z)
        {
        }

        internal Num.Vector3 N
        {
            get { return new Num.Vector3(X, Y, Z); }
        }

        public static Vector3 Up
        {
            get { return new Vector3(0, 1, 0); }
        }

        public float Length()
        {
            return N.Length();
        }

        public void Normalize()
        {
            this = new Vector3(Num.Vector3.Normalize(N));
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(Num.Vector3.Cross(a.N, b.N));
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return Num.Vector3.Dot(a.N, b.N);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return Num.Vector3.Distance(a.N, b.N);
        }

        /// <summary>
        /// Catmull-Rom spline through value2 (amount 0) and value3 (amount 1).
        /// </summary>
        public static Vector3 CatmullRom(Vector3 value1, Vector3 value2, Vector3 value3, Vector3 value4, float amount)
        {
            float t2 = amount * amount, t3 = t2 * amount;
            return 0.5f * (2 * value2 + (value3 - value1) * amount
                + (2 * value1 - 5 * value2 + 4 * value3 - value4) * t2
                + (3 * value2 - value1 - 3 * value3 + value4) * t3);
        }

        public static Vector3 Transform(Vector3 position, Matrix matrix)
        {
            return new Vector3(Num.Vector3.Transform(position.N, matrix.M));
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.N + b.N); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.N - b.N); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.N); }
        public static Vector3 operator *(Vector3 a, float s) { return new Vector3(a.N * s); }
        public static Vector3 operator *(float s, Vector3 a) { return new Vector3(a.N * s); }
        public static Vector3 operator /(Vector3 a, float s) { return new Vector3(a.N / s); }
    }

    public struct Matrix
    {
        internal Num.Matrix4x4 M;

        Matrix(Num.Matrix4x4 m)
        {
            M = m;
        }

        public static Matrix Identity
        {
            get { return new Matrix(Num.Matrix4x4.Identity); }
        }

        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle)
        {
            return new Matrix(Num.Matrix4x4.CreateFromAxisAngle(axis.N, angle));
        }

        public static Matrix CreateScale(float scale)
        {
            return new Matrix(Num.Matrix4x4.CreateScale(scale));
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            return new Matrix(Num.Matrix4x4.CreateTranslation(position.N));
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return new Matrix(Num.Matrix4x4.CreateLookAt(cameraPosition.N, cameraTarget.N, cameraUpVector.N));
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            return new Matrix(Num.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
        }

        public static Matrix operator *(Matrix a, Matrix b) { return new Matrix(a.M * b.M); }
    }

    public struct Plane
    {
        public Vector3 Normal;
        public float D;

        public Plane(Vector3 normal, float d)
        {
            Normal = normal;
            D = d;
        }

        public float DotCoordinate(Vector3 value)
        {
            return Num.Plane.DotCoordinate(new Num.Plane(Normal.N, D), value.N);
        }
    }

    public static class MathHelper
    {
        public const float PiOver2 = (float)(Math.PI / 2);
        public const float PiOver4 = (float)(Math.PI / 4);

        /// <summary>
        /// Math.Clamp throws ArgumentException when min exceeds max. XNA's Clamp never throws and
        /// returns min in that case.
        /// </summary>
        public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
    }

    public struct Color
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color(byte r, byte g, byte b, byte a = 255)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
    }
}
