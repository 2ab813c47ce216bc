/*
 * Plays the game's sound through XACT: it loads the engine and banks once, positions one-shot and
 * looping 3D cues against whichever registered listener is nearest to each emitter, and switches
 * between menu and level music. Each frame, Update briefly attaches looping cues to their nearest
 * listener, updates all listeners and the audio engine, then detaches them again. Listeners must
 * be added before 3D cues are played; with none, Play3DCue and RegisterLoopingCue return null.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using GameStateManagement;
#endregion

namespace DrasaZo
{
	/// <summary>
	/// Class to manage all game audio
	/// </summary>
	public class AudioManager : GameComponent
	{
        public AudioEngine audioEngine;
        private WaveBank waveBank;
        public SoundBank soundBank;

        private Cue menuMusic;
        private Cue trackMusic;

        /// <summary>
        /// Both lists are public and shared with other code; the 3D cue methods and Update do
        /// nothing while listeners is empty.
        /// </summary>
        public List<GaldalorListener> listeners = new List<GaldalorListener>();
        public List<LoopingCue3D> loopingCues = new List<LoopingCue3D>();

        public AudioManager(Game game)
            : base(game)
        {
            
        }

        public override void Initialize()
        {
            //load the sound banks
            audioEngine = new AudioEngine("Content\\sound\\DrasaZoSounds.xgs");
            // The wave and sound banks are built on the engine, so the engine has to be created
            // first.
            waveBank = new WaveBank(audioEngine, "Content\\sound\\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content\\sound\\Sound Bank.xsb");
            base.Initialize();

            // The menu cue is only fetched here; StartMenuMusic decides when it plays.
            menuMusic = soundBank.GetCue("MenuMusic");
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Banks are disposed before the engine they depend on, and the finally block lets
                // the base class dispose even if one of these calls throws.
                if (disposing)
                {
                    soundBank.Dispose();
                    waveBank.Dispose();
                    audioEngine.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (listeners.Count > 0)
            {
                // Looping cues are bound to their nearest listener only for this frame: added to
                // its activeCues before the listener and engine updates and removed afterwards, so
                // a moving emitter can switch listener from one frame to the next.
                foreach (LoopingCue3D cue in loopingCues)
                {
                    cue.dListener = FindClosestListener(cue.Emitter);
                    cue.dListener.activeCues.Add(cue);
                }

                foreach (GaldalorListener dl in listeners)
                {
                    dl.Update();
                }
                audioEngine.Update();

                foreach (LoopingCue3D cue in loopingCues)
                {
                    cue.dListener.activeCues.Remove(cue);
                    cue.dListener = null;
                }
            }
            base.Update(gameTime);
        }

        public LoopingCue3D RegisterLoopingCue(string cueName,IAudioEmitter emitter)
        {
            if (listeners.Count > 0)
            {
                GaldalorListener dListener = FindClosestListener(emitter);

                // The cue joins loopingCues so later Update calls re-bind it, and it is positioned
                // once before playback starts.
                LoopingCue3D c = new LoopingCue3D();

                c.Cue = soundBank.GetCue(cueName);
                c.Emitter = emitter;
                loopingCues.Add(c);

                dListener.Apply3D(c);
                c.Cue.Play();

                return c;
            }else
                return null;
        }

        public Cue Play3DCue(string cueName,IAudioEmitter emitter)
        {
            if (listeners.Count > 0)
            {
                GaldalorListener dListener = FindClosestListener(emitter);

                Cue3D c;

                // A pooled Cue3D from the nearest listener is reused when one exists, otherwise a
                // new wrapper is allocated; either way it gets a fresh cue from the sound bank.
                if (dListener.cuePool.Count > 0)
                {
                    c = dListener.cuePool.Pop();
                }
                else
                {
                    c = new Cue3D();
                }

                c.Cue = soundBank.GetCue(cueName);
                c.Emitter = emitter;

                dListener.Apply3D(c);
                c.Cue.Play();

                // Only the Cue is returned, while its Cue3D wrapper stays in the listener's
                // activeCues.
                dListener.activeCues.Add(c);

                return c.Cue;
            }else
                return null;
        }

        /// <summary>
        /// Needs a non-empty listener list, which every caller checks first. Squared distances keep
        /// the same order as real ones without a square root: an emitter at the origin with
        /// listeners at (3,0,0) and (0,5,0) gives 9 and 25, so the first wins; ties keep the
        /// earlier listener because the test is strict.
        /// </summary>
        GaldalorListener FindClosestListener(IAudioEmitter emitter)
        {
            GaldalorListener closestListener = listeners[0];

            if (listeners.Count > 1)
            {
                float closestDistance = float.MaxValue;
                foreach (GaldalorListener dl in listeners)
                {
                    float newDistance = Vector3.DistanceSquared(emitter.Position, dl.listener.Position);
                    if (newDistance < closestDistance) { closestListener = dl; closestDistance = newDistance; }
                }
            }

            return closestListener;
        }

        public void Stop()
        {
            foreach (GaldalorListener dl in listeners)
            {
                // Pooled cues still playing are cut off and each pool is emptied.
                foreach (Cue3D c in dl.cuePool)
                {
                    if (c.Cue.IsPlaying)
                        c.Cue.Stop(AudioStopOptions.Immediate);
                }
                dl.cuePool.Clear();
            }

            //stop looping cues
            LoopingCue3D[] loopingCuesArray = loopingCues.ToArray();
            foreach (LoopingCue3D c in loopingCuesArray)
            {
                if (c.Emitter as PlayerObject == null)
                {
                    if (c.Cue.IsPlaying)
                        c.Cue.Stop(AudioStopOptions.Immediate);
                    loopingCues.Remove(c);
                }
            }

            StopTrackMusic();
        }

        public void StartMenuMusic()
        {
            //stop track music
            if (trackMusic != null && trackMusic.IsPlaying)
                trackMusic.Stop(AudioStopOptions.AsAuthored);

            // A stopped XACT cue cannot be played again, so the old menu cue is disposed and a
            // fresh one fetched before playing.
            if (!menuMusic.IsPlaying)
            {
                menuMusic.Dispose();
                menuMusic = soundBank.GetCue("MenuMusic");
                menuMusic.Play();
            }
        }

        public void StopMenuMusic()
        {
            if (menuMusic.IsPlaying)
                menuMusic.Stop(AudioStopOptions.AsAuthored);
        }

        public void StartTrackMusic()
        {
            //stop menu music
            if (menuMusic.IsPlaying)
                menuMusic.Stop(AudioStopOptions.AsAuthored);

            if (trackMusic != null && trackMusic.IsPlaying)
                trackMusic.Stop(AudioStopOptions.Immediate);
            if (trackMusic != null)
                trackMusic.Dispose();

            // The Music category volume is taken from the options each time a level track starts.
            ScreenManager.colMan.audioManager.audioEngine.GetCategory("Music").SetVolume(ScreenManager.colMan.options.MusicVolume);

            // The cue name comes from the current level, so level "3" gives "Track3Music"; if
            // GetCue throws for that name, the default track is used.
            try
            {
                trackMusic = soundBank.GetCue("Track" + ScreenManager.colMan.options.CurrentLevel + "Music");
            }
            catch (Exception)
            {
                trackMusic = soundBank.GetCue("TrackDefaultMusic");
            }

            trackMusic.Play();
            
        }

        public void StopTrackMusic()
        {
            if (trackMusic != null && trackMusic.IsPlaying)
                trackMusic.Stop(AudioStopOptions.AsAuthored);
        }

	}
}
