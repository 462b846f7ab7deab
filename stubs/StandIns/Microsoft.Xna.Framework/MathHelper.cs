// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.MathHelper): float helpers as XNA computes them.
using System;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public static float Clamp(float value, float min, float max)
        {
            value = value > max ? max : value;
            return value < min ? min : value;
        }

        public static float Min(float value1, float value2) => Math.Min(value1, value2);
        public static float Max(float value1, float value2) => Math.Max(value1, value2);
    }
}
