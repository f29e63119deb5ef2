/*
 * Provides 4x4 matrix and four-component vector math on plain float arrays, a matrix being four
 * row arrays of four floats. Builders for single-axis, roll-pitch-yaw, quaternion, scale and
 * perspective matrices overwrite a caller-supplied matrix. The add, multiply, normalize and
 * project routines write into caller-supplied arrays, so each target must already exist with four
 * elements per row. The class has no fields and keeps no state between calls.
 */
using System;
using System.Windows;

// Vector and matrix operations for 4-component vectors

namespace autopilot_control_panel
{
    class _3D
    {
        public float[] vec4_create()
        {
            float[] a = new float[4]; for (int i = 0; i < 4; i++) a[i] = 0;
            return a;
        }

        /// <summary>
        /// The fresh row arrays start at zero, so setting each diagonal entry to 1 yields the
        /// identity matrix.
        /// </summary>
        public float[][] mat4_create()
        {
            float[][] a = new float[4][]; for (int i = 0; i < 4; i++) a[i] = new float[4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 3; j++) a[i][j] = 0;

            for (int j = 0; j < 4; j++) a[j][j] = 1f;

            return a;
        }

        public void vec4_sub(ref float[] a, float[] b, float[] c)
        {
            a[0] = b[0] - c[0]; a[1] = b[1] - c[1]; a[2] = b[2] - c[2]; a[3] = b[3] - c[3];
        }

        public void vec4_add(ref float[] a, float[] b, float[] c)
        {
            a[0] = b[0] + c[0]; a[1] = b[1] + c[1]; a[2] = b[2] + c[2]; a[3] = b[3] + c[3];
        }

        /// <summary>
        /// Includes w, so (1,2,3,1)·(1,1,1,1) gives 7, not the 6 of x, y, z alone.
        /// </summary>
        public float vec4_dotproduct(float[] a, float[] b)
        {
            return a[0] * b[0] + a[1] * b[1] + a[2] * b[2] + a[3] * b[3];
        }

        /// <summary>
        /// Crosses only x, y, z and sets w to 1, so (1,0,0)×(0,1,0) gives (0,0,1,1). result must be
        /// a different array from a and b, since result[0] is written before a[0] and b[0] are read
        /// again for the later components.
        /// </summary>
        public void vec4_crossproduct(ref float[] result, float[] a, float[] b)
        {
            result[0] = a[1] * b[2] - a[2] * b[1];
            result[1] = a[2] * b[0] - a[0] * b[2];
            result[2] = a[0] * b[1] - a[1] * b[0];
            result[3] = 1f;
        }

        /// <summary>
        /// The length includes w, so (3,0,0,4) becomes (0.6,0,0,0.8). A zero vector divides by zero
        /// and gives NaN components rather than an exception.
        /// </summary>
        public void vec4_normalize(ref float[] a)
        {
            float len = (float)Math.Sqrt(a[0] * a[0] + a[1] * a[1] + a[2] * a[2] + (a[3] * a[3]));
            a[0] /= len; a[1] /= len; a[2] /= len; a[3] /= len;
        }

        public void mat4_add(ref float[][] result, float[][] a, float[][] b)
        {
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++) result[i][j] = a[i][j] + b[i][j];
        }

        public void mat4_const_mul(ref float[][] result, float[][] a, float b)
        {
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++) result[i][j] = a[i][j] * b;
        }

        /// <summary>
        /// Each entry sums b[i][k]*a[k][j], which is the row-major product b times a, with b on the
        /// left. result must be a separate matrix, because its entries are written while a and b
        /// are still being read for later ones.
        /// </summary>
        public void mat4_mat4_mul(ref float[][] result, float[][] a, float[][] b)
        {
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    int k; float sum = 0;
                    for (k = 0; k < 4; k++) sum += a[k][j] * b[i][k];
                    result[i][j] = sum;
                }
        }

        /// <summary>
        /// Sums b[j][k]*a[k], the same matrix-times-vector product as mat4_vec4_mul with the
        /// arguments swapped. result must not be the input vector, because its early elements are
        /// written before the vector is fully read.
        /// </summary>
        public void vec4_mat4_mul(ref float[] result, float[] a, float[][] b)
        {
            for (int j = 0; j < 4; j++)
            {
                int k; float sum = 0;
                for (k = 0; k < 4; k++) sum += a[k] * b[j][k];
                result[j] = sum;
            }
        }

        public void mat4_vec4_mul(ref float[] result, float[][] a, float[] b)
        {
            for (int i = 0; i < 4; i++)
            {
                int k; float sum = 0;
                for (k = 0; k < 4; k++) sum += a[i][k] * b[k];
                result[i] = sum;
            }
        }

        /// <summary>
        /// Divides x and y by z*ex + ey, so (4,2,3,1) with ex 1 and ey 1 gives divisor 4 and result
        /// (1,0.5,0,1). A divisor of exactly zero is replaced by 1, which leaves x and y unscaled.
        /// </summary>
        public void vec4_project(ref float[] result, float[] source, float ex, float ey)
        {
            float ooz = source[2] * ex + ey;
            if (ooz == 0) ooz = 1;
            result[0] = source[0] / ooz; result[1] = source[1] / ooz; result[2] = 0; result[3] = 1f;
        }

        /// <summary>
        /// Angle is in radians. An axis other than lowercase 'x', 'y' or 'z' leaves every entry
        /// zero except result[3][3]. Used with mat4_vec4_mul, pi/2 about 'z' turns (1,0,0,1) into
        /// about (0,-1,0,1).
        /// </summary>
        public void mat4_create_rotation(ref float[][] result, float angle, char axis)
        {
            int i, j;
            for (i = 0; i < 4; i++) for (j = 0; j < 4; j++) result[i][j] = 0f;
            result[3][3] = 1f;

            switch (axis)
            {
                case 'x':
                    result[0][0] = 1f; result[0][1] = 0f; result[0][2] = 0f;
                    result[1][0] = 0f; result[1][1] = (float)Math.Cos(angle); result[1][2] = (float)Math.Sin(angle);
                    result[2][0] = 0f; result[2][1] = (float)-Math.Sin(angle); result[2][2] = (float)Math.Cos(angle);
                    break;
                case 'y':
                    result[0][0] = (float)Math.Cos(angle); result[0][1] = 0f; result[0][2] = (float)-Math.Sin(angle);
                    result[1][0] = 0f; result[1][1] = 1f; result[1][2] = 0f;
                    result[2][0] = (float)Math.Sin(angle); result[2][1] = 0f; result[2][2] = (float)Math.Cos(angle);
                    break;
                case 'z':
                    result[0][0] = (float)Math.Cos(angle); result[0][1] = (float)Math.Sin(angle); result[0][2] = 0;
                    result[1][0] = (float)-Math.Sin(angle); result[1][1] = (float)Math.Cos(angle); result[1][2] = 0f;
                    result[2][0] = 0f; result[2][1] = 0f; result[2][2] = 1f;
                    break;
            }
        }

        public void mat4_create_scale(ref float[][] result, float x, float y, float z)
        {
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) result[i][j] = 0f;

            result[0][0] = x; result[1][1] = y; result[2][2] = z; result[3][3] = 1f;
        }

        /// <summary>
        /// result[3][3] stays 0 from the clearing loop. For znear 1 and zfar 3, result[2][2] is
        /// -4/2 = -2 and result[3][2] is -6/2 = -3. Equal znear and zfar divide by zero.
        /// </summary>
        public void mat4_create_projection(ref float[][] result, float w, float h, float znear, float zfar)
        {
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) result[i][j] = 0f;

            result[0][0] = w * 2 * znear;
            result[1][1] = h * 2 * znear;
            result[2][2] = -(zfar + znear) / (zfar - znear);
            result[3][2] = -(2 * znear * zfar) / (zfar - znear);
            result[2][3] = -1f;
        }

        /// <summary>
        /// Angles are in radians, and all zero angles give the identity. Any one angle alone gives
        /// the same matrix as mat4_create_rotation with that angle negated: roll on 'x', pitch on
        /// 'y' and yaw on 'z'.
        /// </summary>
        public void mat4_create_rpy_rotation(ref float[][] result, float roll, float pitch, float yaw)
        {
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) result[i][j] = 0f;
            result[3][3] = 1f;

            result[0][0] = (float)Math.Cos(pitch) * (float)Math.Cos(yaw);
            result[0][1] = -(float)Math.Sin(yaw) * (float)Math.Cos(pitch);
            result[0][2] = (float)Math.Sin(pitch);
            result[1][0] = (float)Math.Cos(yaw) * (float)Math.Sin(pitch) * (float)Math.Sin(roll) + (float)Math.Sin(yaw) * (float)Math.Cos(roll);
            result[1][1] = (float)-Math.Sin(yaw) * (float)Math.Sin(pitch) * (float)Math.Sin(roll) + (float)Math.Cos(yaw) * (float)Math.Cos(roll);
            result[1][2] = (float)-Math.Cos(pitch) * (float)Math.Sin(roll);
            result[2][0] = -(float)Math.Cos(yaw) * (float)Math.Sin(pitch) * (float)Math.Cos(roll) + (float)Math.Sin(yaw) * (float)Math.Sin(roll);
            result[2][1] = (float)Math.Sin(yaw) * (float)Math.Sin(pitch) * (float)Math.Cos(roll) + (float)Math.Cos(yaw) * (float)Math.Sin(roll);
            result[2][2] = (float)Math.Cos(pitch) * (float)Math.Cos(roll);
        }

        /// <summary>
        /// s = 2/len divides out the squared length, so any nonzero quaternion gives a pure
        /// rotation. For example, (0,1,0,0) gives s 2, xx 2 and the diagonal 1, -1, -1, which is a
        /// half turn about x. A zero quaternion makes s 0, so every product term vanishes and the
        /// 3x3 block becomes the identity.
        /// </summary>
        public void mat4_rotation_from_quaternion(ref float[][] result, float w, float x, float y, float z)
        {
            int i, j;
            for (i = 0; i < 4; i++) for (j = 0; j < 4; j++) result[i][j] = 0f;

            float s, len = w * w + x * x + y * y + z * z;
            if (len > 0) s = 2f / len; else s = 0;

            float xs = x * s, ys = y * s, zs = z * s;
            float wx = w * xs, wy = w * ys, wz = w * zs;
            float xx = x * xs, xy = x * ys, xz = x * zs;
            float yy = y * ys, yz = y * zs;
            float zz = z * zs;

            result[0][0] = 1f - (yy + zz);
            result[0][1] = xy - wz;
            result[0][2] = xz + wy;

            result[1][0] = xy + wz;
            result[1][1] = 1f - (xx + zz);
            result[1][2] = yz - wx;

            result[2][0] = xz - wy;
            result[2][1] = yz + wx;
            result[2][2] = 1f - (xx + yy);

            result[3][3] = 1f;
        }
    }
}
