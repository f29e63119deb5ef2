using System;

namespace autopilot_control_panel
{
    /// <summary>
    /// Complementary attitude filter (R. Mahony et al., 2008) for a gyroscope, an accelerometer and
    /// a magnetometer: the angle between the measured and the predicted gravity and field
    /// directions corrects the gyro rates, proportionally (Kp) and through an integral term (Ki)
    /// that learns the gyro bias.
    /// </summary>
    public class MahonyAHRS
    {
        /// <summary>
        /// Seconds between updates.
        /// </summary>
        public float SamplePeriod { get; set; }

        public float Kp { get; set; }

        public float Ki { get; set; }

        /// <summary>
        /// The attitude, scalar first: w, x, y, z.
        /// </summary>
        public float[] Quaternion { get; set; }

        private readonly float[] eInt = { 0f, 0f, 0f };

        public MahonyAHRS(float samplePeriod, float kp, float ki)
        {
            SamplePeriod = samplePeriod;
            Kp = kp;
            Ki = ki;
            Quaternion = new float[] { 1f, 0f, 0f, 0f };
        }

        /// <summary>
        /// Gyro in rad/s; accelerometer and magnetometer in any unit, only their directions are
        /// used. A zero accelerometer or magnetometer vector leaves the attitude to the gyro.
        /// </summary>
        public void Update(float gx, float gy, float gz, float ax, float ay, float az, float mx, float my, float mz)
        {
            float q1 = Quaternion[0], q2 = Quaternion[1], q3 = Quaternion[2], q4 = Quaternion[3];

            float aNorm = (float)Math.Sqrt(ax * ax + ay * ay + az * az);
            float mNorm = (float)Math.Sqrt(mx * mx + my * my + mz * mz);
            if (aNorm > 0f && mNorm > 0f)
            {
                ax /= aNorm; ay /= aNorm; az /= aNorm;
                mx /= mNorm; my /= mNorm; mz /= mNorm;

                // The earth's field, horizontal part on x (bx) and vertical part bz.
                float hx = 2f * mx * (0.5f - q3 * q3 - q4 * q4) + 2f * my * (q2 * q3 - q1 * q4) + 2f * mz * (q2 * q4 + q1 * q3);
                float hy = 2f * mx * (q2 * q3 + q1 * q4) + 2f * my * (0.5f - q2 * q2 - q4 * q4) + 2f * mz * (q3 * q4 - q1 * q2);
                float bx = (float)Math.Sqrt(hx * hx + hy * hy);
                float bz = 2f * mx * (q2 * q4 - q1 * q3) + 2f * my * (q3 * q4 + q1 * q2) + 2f * mz * (0.5f - q2 * q2 - q3 * q3);

                // Gravity (v) and field (w) directions in the body frame, as the attitude predicts.
                float vx = 2f * (q2 * q4 - q1 * q3);
                float vy = 2f * (q1 * q2 + q3 * q4);
                float vz = q1 * q1 - q2 * q2 - q3 * q3 + q4 * q4;
                float wx = 2f * bx * (0.5f - q3 * q3 - q4 * q4) + 2f * bz * (q2 * q4 - q1 * q3);
                float wy = 2f * bx * (q2 * q3 - q1 * q4) + 2f * bz * (q1 * q2 + q3 * q4);
                float wz = 2f * bx * (q1 * q3 + q2 * q4) + 2f * bz * (0.5f - q2 * q2 - q3 * q3);

                // Error: cross products of the measured and the predicted directions.
                float ex = (ay * vz - az * vy) + (my * wz - mz * wy);
                float ey = (az * vx - ax * vz) + (mz * wx - mx * wz);
                float ez = (ax * vy - ay * vx) + (mx * wy - my * wx);
                if (Ki > 0f)
                {
                    eInt[0] += ex;
                    eInt[1] += ey;
                    eInt[2] += ez;
                }
                else
                {
                    eInt[0] = 0f;
                    eInt[1] = 0f;
                    eInt[2] = 0f;
                }
                gx += Kp * ex + Ki * eInt[0];
                gy += Kp * ey + Ki * eInt[1];
                gz += Kp * ez + Ki * eInt[2];
            }

            // Integrate the rate of change of the quaternion.
            float pa = q2, pb = q3, pc = q4;
            q1 = q1 + (-q2 * gx - q3 * gy - q4 * gz) * (0.5f * SamplePeriod);
            q2 = pa + (q1 * gx + pb * gz - pc * gy) * (0.5f * SamplePeriod);
            q3 = pb + (q1 * gy - pa * gz + pc * gx) * (0.5f * SamplePeriod);
            q4 = pc + (q1 * gz + pa * gy - pb * gx) * (0.5f * SamplePeriod);

            float qNorm = (float)Math.Sqrt(q1 * q1 + q2 * q2 + q3 * q3 + q4 * q4);
            Quaternion[0] = q1 / qNorm;
            Quaternion[1] = q2 / qNorm;
            Quaternion[2] = q3 / qNorm;
            Quaternion[3] = q4 / qNorm;
        }
    }
}
