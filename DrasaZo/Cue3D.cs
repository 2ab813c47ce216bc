/*
 * Pairs a sound cue with its emitter; looping ones also hold a listener.
 */
using Microsoft.Xna.Framework.Audio;

namespace DrasaZo
{
    public class Cue3D
    {
        public Cue Cue;
        public IAudioEmitter Emitter;
    }
    public class LoopingCue3D : Cue3D
    {
        public GaldalorListener dListener;

    }
}
