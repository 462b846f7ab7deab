// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Input.KeyboardState): the keys held at one moment.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Xna.Framework.Input
{
    public struct KeyboardState
    {
        private readonly Keys[] pressed;

        public KeyboardState(params Keys[] keys)
        {
            pressed = keys == null ? new Keys[0] : keys.Distinct().ToArray();
        }

        public bool IsKeyDown(Keys key) => pressed != null && Array.IndexOf(pressed, key) >= 0;
        public bool IsKeyUp(Keys key) => !IsKeyDown(key);
        public Keys[] GetPressedKeys() => pressed == null ? new Keys[0] : (Keys[])pressed.Clone();

        public static bool operator ==(KeyboardState a, KeyboardState b) =>
            new HashSet<Keys>(a.GetPressedKeys()).SetEquals(b.GetPressedKeys());
        public static bool operator !=(KeyboardState a, KeyboardState b) => !(a == b);

        public override bool Equals(object obj) => obj is KeyboardState k && this == k;
        public override int GetHashCode() => GetPressedKeys().Aggregate(0, (h, k) => h ^ (int)k);
    }
}
