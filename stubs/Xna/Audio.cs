// Stands in for XNA 3.1 on this machine: XACT audio; no sound, but cues keep their state and categories their volume.
using System;
using System.Collections.Generic;


namespace Microsoft.Xna.Framework.Audio
{
    public class AudioEngine : IDisposable
    {
        internal Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
        public AudioEngine(string settingsFile) { }
        public AudioCategory GetCategory(string name) => new AudioCategory(this, name);
        public void Update() { }
        public void Dispose() { }
    }
    public struct AudioCategory
    {
        AudioEngine engine;
        string name;
        internal AudioCategory(AudioEngine engine, string name) { this.engine = engine; this.name = name; }
        public void SetVolume(float volume) { lock (engine.categoryVolumes) engine.categoryVolumes[name] = volume; }
    }
    public class WaveBank : IDisposable { public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { } public void Dispose() { } }
    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine audioEngine, string filename) { }
        public Cue GetCue(string name) => new Cue();
        public void PlayCue(string name) { }
        public void Dispose() { }
    }
    public sealed class Cue : IDisposable
    {
        bool played, paused, stopped;
        /// <summary>
        /// A played cue here stays playing until Stop is called, while an XNA cue stops by itself
        /// when its sound ends.
        /// </summary>
        public bool IsPaused => paused; public bool IsPlaying => played && !stopped; public bool IsStopped => stopped;
        public void Apply3D(AudioListener listener, AudioEmitter emitter) { }
        public void Pause() { if (IsPlaying) paused = true; } public void Play() { played = true; stopped = false; paused = false; } public void Resume() { paused = false; }
        public void SetVariable(string name, float value) { }
        /// <summary>
        /// The options are ignored, so AsAuthored and Immediate both stop the cue at once.
        /// </summary>
        public void Stop(AudioStopOptions options) { stopped = true; paused = false; }
        public void Dispose() { }
    }
    public enum AudioStopOptions { AsAuthored, Immediate }
    public class AudioEmitter
    {
        public Vector3 Forward { get; set; } public Vector3 Position { get; set; }
        public Vector3 Up { get; set; } public Vector3 Velocity { get; set; }
    }
    public class AudioListener
    {
        public Vector3 Forward { get; set; } public Vector3 Position { get; set; }
        public Vector3 Up { get; set; } public Vector3 Velocity { get; set; }
    }
}
