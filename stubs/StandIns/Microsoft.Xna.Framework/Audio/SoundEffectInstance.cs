// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Audio.SoundEffectInstance and SoundState): one
// playing copy of a sound; it keeps its state and settings and is silent.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState
    {
        Playing = 0,
        Paused = 1,
        Stopped = 2,
    }

    public class SoundEffectInstance : IDisposable
    {
        internal SoundEffectInstance()
        {
            State = SoundState.Stopped;
            Volume = 1f;
        }

        public SoundState State { get; private set; }
        public float Volume { get; set; }
        public bool IsLooped { get; set; }

        public void Play() => State = SoundState.Playing;
        public void Pause() => State = State == SoundState.Playing ? SoundState.Paused : State;
        public void Resume() => State = State == SoundState.Paused ? SoundState.Playing : State;
        public void Stop() => State = SoundState.Stopped;

        public void Dispose()
        {
            State = SoundState.Stopped;
        }
    }
}
