/*
 * Drives the two rumble motors of the first gamepad with timed intensities. Left and Right set one
 * motor's strength and duration. Update, called each frame, counts both timers down, zeroes any
 * expired motor and sends both values to the pad.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XnaAnimationCreator
{
    public static class Vibrator
    {
        static float _vibrateLeft, _vibrateRight;
        static double _vibrateLeftTime, _vibrateRightTime;

        public static void Update(GameTime gameTime)
        {
            _vibrateLeftTime -= gameTime.ElapsedGameTime.TotalSeconds;
            _vibrateRightTime -= gameTime.ElapsedGameTime.TotalSeconds;

            if (_vibrateLeftTime < 0)
                _vibrateLeft = 0f;

            if (_vibrateRightTime < 0)
                _vibrateRight = 0f;

            GamePad.SetVibration(PlayerIndex.One, _vibrateLeft, _vibrateRight);
        }

        public static void Left(double intensity, double time)
        {
            // A new call replaces the intensity and restarts the timer rather than adding to them.
            _vibrateLeft = (float)intensity;
            _vibrateLeftTime = time;
        }

        public static void Right(double intensity, double time)
        {
            _vibrateRight = (float)intensity;
            _vibrateRightTime = time;
        }
    }
}
