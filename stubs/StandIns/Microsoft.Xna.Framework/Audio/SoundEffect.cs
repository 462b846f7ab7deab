// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Audio.SoundEffect): a silent sound. It keeps its
// name and volume settings and plays nothing; the copies it starts keep their state.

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

        /// <summary>The copy made last by CreateInstance or Play; silent, it keeps its state.</summary>
        public SoundEffectInstance LastInstance { get; private set; }

        public SoundEffectInstance CreateInstance() => LastInstance = new SoundEffectInstance();

        /// <summary>Fire and forget: starts a new copy, as XNA does; true as a sound that could start.</summary>
        public bool Play()
        {
            CreateInstance().Play();
            return true;
        }
    }
}
