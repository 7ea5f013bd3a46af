/*
 * Static helpers that draw from one Random instance, created once and shared by every call.
 */
using System;

namespace XnaAnimationCreator {
    public static class Rnd {
        private static Random _rnd = new Random();

        public static int GetInt(int min, int max) {
            double d = _rnd.NextDouble();

            // Rounding makes both ends reachable but half as likely as inner values: GetInt(0,2)
            // yields 0 for d up to 0.25, 1 up to 0.75, and 2 above.
            return (int)(min + Math.Round((max - min) * d));
        }

        public static bool GetBinary() {
            double d = _rnd.NextDouble();

            if (d >= 0.5)
                return true;
            else
                return false;
        }

        public static double GetDouble() {
            return _rnd.NextDouble();
        }

        public static double GetDouble(double min, double max) {
            return min + ((max - min) * _rnd.NextDouble());
        }
    }
}
