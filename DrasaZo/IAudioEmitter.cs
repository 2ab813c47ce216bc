/*
 * Contract for any object that exposes a 3D position, Forward and Up vectors, and a velocity.
 */
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public interface IAudioEmitter
    {
        Vector3 Position { get; }
        Vector3 Forward { get; }
        Vector3 Up { get; }
        Vector3 Velocity { get; }
    }
}
