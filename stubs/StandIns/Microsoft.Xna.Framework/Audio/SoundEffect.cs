// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Audio.SoundEffect): a silent sound. It keeps its
// name and volume settings and plays nothing.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect : IDisposable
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
        public bool IsDisposed { get; private set; }

        public static SoundEffect FromStream(Stream stream) => new SoundEffect(stream is FileStream file ? Path.GetFileNameWithoutExtension(file.Name) : null);

        public SoundEffectInstance CreateInstance() => new SoundEffectInstance();

        /// <summary>Fire and forget; silent here, and true as a sound that could start.</summary>
        public bool Play() => true;
        public bool Play(float volume, float pitch, float pan) => true;

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
