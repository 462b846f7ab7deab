// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Audio.SoundEffect): a silent sound. It keeps its
// name and volume settings and plays nothing.

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect
    {
        private static float masterVolume = 1f;

        public SoundEffect(string name)
        {
            Name = name;
        }

        public static float MasterVolume
        {
            get { return masterVolume; }
            set { masterVolume = MathHelper.Clamp(value, 0f, 1f); }
        }

        public string Name { get; set; }

        public SoundEffectInstance CreateInstance() => new SoundEffectInstance();

        /// <summary>Fire and forget; silent here, and true as a sound that could start.</summary>
        public bool Play() => true;
    }
}
