using System;

namespace CyreDex.Helper
{
    /// <summary>
    /// Random numbers from one shared generator, safe to use from the loading thread too.
    /// </summary>
    public static class RandomHelper
    {
        private static readonly Random s_random = new Random();

        /// <summary>
        /// A whole number from min up to but not including max.
        /// </summary>
        public static int GetRandomInt(int min, int max)
        {
            lock (s_random)
            {
                return s_random.Next(min, max);
            }
        }

        /// <summary>
        /// A number from min up to but not including max (min when the range is empty).
        /// </summary>
        public static float GetRandomFloat(float min, float max)
        {
            double sample;
            lock (s_random)
            {
                sample = s_random.NextDouble();
            }
            float value = (float)(min + sample * (max - min));
            return value < max ? value : min;
        }
    }
}
