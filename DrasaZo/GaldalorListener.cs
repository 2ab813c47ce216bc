using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using System;

namespace DrasaZo
{
    public class GaldalorListener
    {
        public AudioListener listener;

        public List<Cue3D> activeCues = new List<Cue3D>();
        public Stack<Cue3D> cuePool = new Stack<Cue3D>();

        public AudioEmitter tempEmitter = new AudioEmitter();

        public GaldalorListener(AudioListener listener)
        {
            this.listener = listener;
        }

        public void Update()
        {
            for (int i = 0; i < activeCues.Count; )
            {
                Cue3D cue3d = activeCues[i];
                if (cue3d.Cue.IsStopped)
                {
                    cue3d.Cue.Dispose();
                    cuePool.Push(cue3d);
                    activeCues.RemoveAt(i);
                }
                else
                {
                    Apply3D(cue3d);
                    i++;
                }
            }
        }

        public void Apply3D(Cue3D cue3D)
        {
            // Copy the emitter's position to the predefined emitter
            tempEmitter.Position = cue3D.Emitter.Position;
            tempEmitter.Forward = cue3D.Emitter.Forward;
            tempEmitter.Up = cue3D.Emitter.Up;
            tempEmitter.Velocity = cue3D.Emitter.Velocity;

            //Apply the 3D effect to the sounds
            /*
             * A weird issue occurs whenever this is called on a looping sound...Apply3D on a looping sound and
             * it will revert to its initial volume instead of continuing fading the sound.
             */
            try
            {
                cue3D.Cue.Apply3D(listener, tempEmitter);
            }
            catch (Exception)
            {
                if (cue3D.Cue.IsPlaying)
                {
                    cue3D.Cue.Stop(AudioStopOptions.Immediate);
                }
            }
        }
    }
}
