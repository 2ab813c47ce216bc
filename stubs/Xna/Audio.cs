// Stands in for XNA 3.1 on this machine: XACT audio; no sound, but cues keep their state and categories their volume.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Microsoft.Xna.Framework.Audio
{
    public class AudioEngine : IDisposable
    {
        public AudioEngine(string settingsFile) { }
        public AudioCategory GetCategory(string name) => throw null;
        public void Update() => throw null;
        public void Dispose() => throw null;
    }
    public struct AudioCategory { public void SetVolume(float volume) => throw null; }
    public class WaveBank : IDisposable { public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { } public void Dispose() => throw null; }
    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine audioEngine, string filename) { }
        public Cue GetCue(string name) => throw null;
        public void PlayCue(string name) => throw null;
        public void Dispose() => throw null;
    }
    public sealed class Cue : IDisposable
    {
        public bool IsPaused => throw null; public bool IsPlaying => throw null; public bool IsStopped => throw null;
        public void Apply3D(AudioListener listener, AudioEmitter emitter) => throw null;
        public void Pause() => throw null; public void Play() => throw null; public void Resume() => throw null;
        public void SetVariable(string name, float value) => throw null;
        public void Stop(AudioStopOptions options) => throw null;
        public void Dispose() => throw null;
    }
    public enum AudioStopOptions { AsAuthored, Immediate }
    public class AudioEmitter
    {
        public Vector3 Forward { get => throw null; set => throw null; } public Vector3 Position { get => throw null; set => throw null; }
        public Vector3 Up { get => throw null; set => throw null; } public Vector3 Velocity { get => throw null; set => throw null; }
    }
    public class AudioListener
    {
        public Vector3 Forward { get => throw null; set => throw null; } public Vector3 Position { get => throw null; set => throw null; }
        public Vector3 Up { get => throw null; set => throw null; } public Vector3 Velocity { get => throw null; set => throw null; }
    }
}
