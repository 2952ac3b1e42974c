// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): 4x4 matrix for row vectors.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A 4x4 matrix applied to row vectors (v * M, world * view * projection); right-handed.
    /// Rows: Right = (M11, M12, M13), Up = (M21, M22, M23), Backward = (M31, M32, M33),
    /// Translation = (M41, M42, M43).
    /// </summary>
    public struct Matrix : IEquatable<Matrix>
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity
        {
            get { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); }
        }

        public Vector3 Right
        {
            get { return new Vector3(M11, M12, M13); }
            set { M11 = value.X; M12 = value.Y; M13 = value.Z; }
        }

        public Vector3 Left
        {
            get { return new Vector3(-M11, -M12, -M13); }
            set { M11 = -value.X; M12 = -value.Y; M13 = -value.Z; }
        }

        public Vector3 Up
        {
            get { return new Vector3(M21, M22, M23); }
            set { M21 = value.X; M22 = value.Y; M23 = value.Z; }
        }

        public Vector3 Down
        {
            get { return new Vector3(-M21, -M22, -M23); }
            set { M21 = -value.X; M22 = -value.Y; M23 = -value.Z; }
        }

        public Vector3 Backward
        {
            get { return new Vector3(M31, M32, M33); }
            set { M31 = value.X; M32 = value.Y; M33 = value.Z; }
        }

        public Vector3 Forward
        {
            get { return new Vector3(-M31, -M32, -M33); }
            set { M31 = -value.X; M32 = -value.Y; M33 = -value.Z; }
        }

        public Vector3 Translation
        {
            get { return new Vector3(M41, M42, M43); }
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }

        public static Matrix CreateScale(float scale)
        {
            Matrix m = Identity;
            m.M11 = scale;
            m.M22 = scale;
            m.M33 = scale;
            return m;
        }

        public static void CreateScale(float scale, out Matrix result)
        {
            result = CreateScale(scale);
        }

        public static Matrix CreateRotationY(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            return new Matrix(c, 0, -s, 0, 0, 1, 0, 0, s, 0, c, 0, 0, 0, 0, 1);
        }

        /// <summary>Rotation by angle (radians, counter-clockwise looking down the axis) about a unit axis.</summary>
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle), t = 1f - c;
            float x = axis.X, y = axis.Y, z = axis.Z;
            return new Matrix(
                c + t * x * x, t * x * y + s * z, t * x * z - s * y, 0,
                t * x * y - s * z, c + t * y * y, t * y * z + s * x, 0,
                t * x * z + s * y, t * y * z - s * x, c + t * z * z, 0,
                0, 0, 0, 1);
        }

        public static Matrix CreateFromQuaternion(Quaternion q)
        {
            float xx = q.X * q.X, yy = q.Y * q.Y, zz = q.Z * q.Z;
            float xy = q.X * q.Y, xz = q.X * q.Z, yz = q.Y * q.Z;
            float wx = q.W * q.X, wy = q.W * q.Y, wz = q.W * q.Z;
            return new Matrix(
                1f - 2f * (yy + zz), 2f * (xy + wz), 2f * (xz - wy), 0,
                2f * (xy - wz), 1f - 2f * (xx + zz), 2f * (yz + wx), 0,
                2f * (xz + wy), 2f * (yz - wx), 1f - 2f * (xx + yy), 0,
                0, 0, 0, 1);
        }

        /// <summary>World matrix at position whose Forward is forward and Up is as near up as possible.</summary>
        public static Matrix CreateWorld(Vector3 position, Vector3 forward, Vector3 up)
        {
            Vector3 z = Vector3.Normalize(-forward);
            Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0,
                position.X, position.Y, position.Z, 1);
        }

        public static void CreateWorld(ref Vector3 position, ref Vector3 forward, ref Vector3 up, out Matrix result)
        {
            result = CreateWorld(position, forward, up);
        }

        /// <summary>View matrix of a camera at cameraPosition looking at cameraTarget.</summary>
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 z = Vector3.Normalize(cameraPosition - cameraTarget);
            Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
                -Vector3.Dot(x, cameraPosition), -Vector3.Dot(y, cameraPosition), -Vector3.Dot(z, cameraPosition), 1);
        }

        /// <summary>Right-handed perspective projection; depth maps near..far to 0..1.</summary>
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio,
            float nearPlaneDistance, float farPlaneDistance)
        {
            // This stub checks none of its arguments, unlike XNA, which throws
            // ArgumentOutOfRangeException when fieldOfView is not strictly between 0 and Pi, when
            // either plane distance is not positive, or when nearPlaneDistance is not less than
            // farPlaneDistance. Here such input simply flows into the arithmetic: equal planes
            // make range zero and the depth terms divide by zero, and a zero field of view makes
            // Tan return 0 so yScale is infinite.
            float yScale = 1f / (float)Math.Tan(fieldOfView * 0.5f);
            float range = nearPlaneDistance - farPlaneDistance;
            Matrix m = new Matrix();
            m.M11 = yScale / aspectRatio;
            m.M22 = yScale;
            m.M33 = farPlaneDistance / range;
            m.M34 = -1f;
            m.M43 = nearPlaneDistance * farPlaneDistance / range;
            return m;
        }

        public static Matrix Transpose(Matrix m)
        {
            return new Matrix(m.M11, m.M21, m.M31, m.M41, m.M12, m.M22, m.M32, m.M42,
                m.M13, m.M23, m.M33, m.M43, m.M14, m.M24, m.M34, m.M44);
        }

        public static void Transpose(ref Matrix matrix, out Matrix result)
        {
            result = Transpose(matrix);
        }

        /// <summary>Inverse by cofactors; a singular matrix gives non-finite values.</summary>
        public static Matrix Invert(Matrix m)
        {
            // 2x2 minors of the lower two rows and of the upper two rows.
            float s0 = m.M31 * m.M42 - m.M32 * m.M41, s1 = m.M31 * m.M43 - m.M33 * m.M41;
            float s2 = m.M31 * m.M44 - m.M34 * m.M41, s3 = m.M32 * m.M43 - m.M33 * m.M42;
            float s4 = m.M32 * m.M44 - m.M34 * m.M42, s5 = m.M33 * m.M44 - m.M34 * m.M43;
            float c0 = m.M11 * m.M22 - m.M12 * m.M21, c1 = m.M11 * m.M23 - m.M13 * m.M21;
            float c2 = m.M11 * m.M24 - m.M14 * m.M21, c3 = m.M12 * m.M23 - m.M13 * m.M22;
            float c4 = m.M12 * m.M24 - m.M14 * m.M22, c5 = m.M13 * m.M24 - m.M14 * m.M23;
            float det = c0 * s5 - c1 * s4 + c2 * s3 + c3 * s2 - c4 * s1 + c5 * s0;
            float inv = 1f / det;
            return new Matrix(
                (m.M22 * s5 - m.M23 * s4 + m.M24 * s3) * inv,
                (-m.M12 * s5 + m.M13 * s4 - m.M14 * s3) * inv,
                (m.M42 * c5 - m.M43 * c4 + m.M44 * c3) * inv,
                (-m.M32 * c5 + m.M33 * c4 - m.M34 * c3) * inv,
                (-m.M21 * s5 + m.M23 * s2 - m.M24 * s1) * inv,
                (m.M11 * s5 - m.M13 * s2 + m.M14 * s1) * inv,
                (-m.M41 * c5 + m.M43 * c2 - m.M44 * c1) * inv,
                (m.M31 * c5 - m.M33 * c2 + m.M34 * c1) * inv,
                (m.M21 * s4 - m.M22 * s2 + m.M24 * s0) * inv,
                (-m.M11 * s4 + m.M12 * s2 - m.M14 * s0) * inv,
                (m.M41 * c4 - m.M42 * c2 + m.M44 * c0) * inv,
                (-m.M31 * c4 + m.M32 * c2 - m.M34 * c0) * inv,
                (-m.M21 * s3 + m.M22 * s1 - m.M23 * s0) * inv,
                (m.M11 * s3 - m.M12 * s1 + m.M13 * s0) * inv,
                (-m.M41 * c3 + m.M42 * c1 - m.M43 * c0) * inv,
                (m.M31 * c3 - m.M32 * c1 + m.M33 * c0) * inv);
        }

        public static void Invert(ref Matrix matrix, out Matrix result)
        {
            result = Invert(matrix);
        }

        public static Matrix Multiply(Matrix a, Matrix b)
        {
            return new Matrix(
                a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41,
                a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
                a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43,
                a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
                a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41,
                a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
                a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43,
                a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
                a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41,
                a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
                a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43,
                a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
                a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41,
                a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
                a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43,
                a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44);
        }

        public static void Multiply(ref Matrix a, ref Matrix b, out Matrix result)
        {
            result = Multiply(a, b);
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return Multiply(a, b);
        }

        public bool Equals(Matrix o)
        {
            return M11 == o.M11 && M12 == o.M12 && M13 == o.M13 && M14 == o.M14
                && M21 == o.M21 && M22 == o.M22 && M23 == o.M23 && M24 == o.M24
                && M31 == o.M31 && M32 == o.M32 && M33 == o.M33 && M34 == o.M34
                && M41 == o.M41 && M42 == o.M42 && M43 == o.M43 && M44 == o.M44;
        }

        public override bool Equals(object obj)
        {
            return obj is Matrix && Equals((Matrix)obj);
        }

        public override int GetHashCode()
        {
            return Right.GetHashCode() + Up.GetHashCode() + Backward.GetHashCode() + Translation.GetHashCode()
                + MathHelper.Hash(M14) + MathHelper.Hash(M24) + MathHelper.Hash(M34) + MathHelper.Hash(M44);
        }

        public static bool operator ==(Matrix a, Matrix b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Matrix a, Matrix b)
        {
            return !a.Equals(b);
        }
    }
}
