using System;

namespace autopilot_control_panel
{
    /// <summary>
    /// Gradient-descent attitude filter (S. Madgwick, 2010) for a gyroscope, an accelerometer and a
    /// magnetometer: the gyro rates turn the quaternion, and one gradient-descent step per update
    /// pulls it towards the attitude in which gravity and the earth's field, as measured, point
    /// the way they should. Beta weighs that correction.
    /// </summary>
    public class MadgwickAHRS
    {
        /// <summary>
        /// Seconds between updates.
        /// </summary>
        public float SamplePeriod { get; set; }

        public float Beta { get; set; }

        /// <summary>
        /// The attitude, scalar first: w, x, y, z.
        /// </summary>
        public float[] Quaternion { get; set; }

        public MadgwickAHRS(float samplePeriod, float beta)
        {
            SamplePeriod = samplePeriod;
            Beta = beta;
            Quaternion = new float[] { 1f, 0f, 0f, 0f };
        }

        /// <summary>
        /// Gyro in rad/s; accelerometer and magnetometer in any unit, only their directions are
        /// used. A zero accelerometer or magnetometer vector leaves the attitude to the gyro.
        /// </summary>
        public void Update(float gx, float gy, float gz, float ax, float ay, float az, float mx, float my, float mz)
        {
            float q1 = Quaternion[0], q2 = Quaternion[1], q3 = Quaternion[2], q4 = Quaternion[3];

            // Rate of change of the quaternion from the gyroscope.
            float qDot1 = 0.5f * (-q2 * gx - q3 * gy - q4 * gz);
            float qDot2 = 0.5f * (q1 * gx + q3 * gz - q4 * gy);
            float qDot3 = 0.5f * (q1 * gy - q2 * gz + q4 * gx);
            float qDot4 = 0.5f * (q1 * gz + q2 * gy - q3 * gx);

            float aNorm = (float)Math.Sqrt(ax * ax + ay * ay + az * az);
            float mNorm = (float)Math.Sqrt(mx * mx + my * my + mz * mz);
            if (aNorm > 0f && mNorm > 0f)
            {
                ax /= aNorm; ay /= aNorm; az /= aNorm;
                mx /= mNorm; my /= mNorm; mz /= mNorm;

                // The earth's field in the earth frame: the measured field rotated by the
                // attitude, with its horizontal part folded onto x (bx) and its vertical part bz.
                float hx = mx * (q1 * q1 + q2 * q2 - q3 * q3 - q4 * q4) + 2f * my * (q2 * q3 - q1 * q4) + 2f * mz * (q2 * q4 + q1 * q3);
                float hy = 2f * mx * (q1 * q4 + q2 * q3) + my * (q1 * q1 - q2 * q2 + q3 * q3 - q4 * q4) + 2f * mz * (q3 * q4 - q1 * q2);
                float bx = (float)Math.Sqrt(hx * hx + hy * hy);
                float bz = 2f * mx * (q2 * q4 - q1 * q3) + 2f * my * (q1 * q2 + q3 * q4) + mz * (q1 * q1 - q2 * q2 - q3 * q3 + q4 * q4);

                // Objective function: gravity (f1..f3) and field (f4..f6) as the attitude predicts
                // them, less the measurements.
                float f1 = 2f * (q2 * q4 - q1 * q3) - ax;
                float f2 = 2f * (q1 * q2 + q3 * q4) - ay;
                float f3 = 1f - 2f * (q2 * q2 + q3 * q3) - az;
                float f4 = 2f * bx * (0.5f - q3 * q3 - q4 * q4) + 2f * bz * (q2 * q4 - q1 * q3) - mx;
                float f5 = 2f * bx * (q2 * q3 - q1 * q4) + 2f * bz * (q1 * q2 + q3 * q4) - my;
                float f6 = 2f * bx * (q1 * q3 + q2 * q4) + 2f * bz * (0.5f - q2 * q2 - q3 * q3) - mz;

                // Gradient: the Jacobian transposed times the objective function.
                float s1 = -2f * q3 * f1 + 2f * q2 * f2
                    - 2f * bz * q3 * f4 + (-2f * bx * q4 + 2f * bz * q2) * f5 + 2f * bx * q3 * f6;
                float s2 = 2f * q4 * f1 + 2f * q1 * f2 - 4f * q2 * f3
                    + 2f * bz * q4 * f4 + (2f * bx * q3 + 2f * bz * q1) * f5 + (2f * bx * q4 - 4f * bz * q2) * f6;
                float s3 = -2f * q1 * f1 + 2f * q4 * f2 - 4f * q3 * f3
                    + (-4f * bx * q3 - 2f * bz * q1) * f4 + (2f * bx * q2 + 2f * bz * q4) * f5 + (2f * bx * q1 - 4f * bz * q3) * f6;
                float s4 = 2f * q2 * f1 + 2f * q3 * f2
                    + (-4f * bx * q4 + 2f * bz * q2) * f4 + (-2f * bx * q1 + 2f * bz * q3) * f5 + 2f * bx * q2 * f6;
                float sNorm = (float)Math.Sqrt(s1 * s1 + s2 * s2 + s3 * s3 + s4 * s4);
                if (sNorm > 0f)
                {
                    qDot1 -= Beta * s1 / sNorm;
                    qDot2 -= Beta * s2 / sNorm;
                    qDot3 -= Beta * s3 / sNorm;
                    qDot4 -= Beta * s4 / sNorm;
                }
            }

            q1 += qDot1 * SamplePeriod;
            q2 += qDot2 * SamplePeriod;
            q3 += qDot3 * SamplePeriod;
            q4 += qDot4 * SamplePeriod;
            float qNorm = (float)Math.Sqrt(q1 * q1 + q2 * q2 + q3 * q3 + q4 * q4);
            Quaternion[0] = q1 / qNorm;
            Quaternion[1] = q2 / qNorm;
            Quaternion[2] = q3 / qNorm;
            Quaternion[3] = q4 / qNorm;
        }
    }
}
